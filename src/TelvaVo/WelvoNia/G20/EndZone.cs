/*
 * Last zone of a belt: it despawns arriving packages and accepts new ones only while package
 * release is enabled.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class EndZone : Zone
    {
        private bool releasePackages;

        public bool ReleasePackages
        {
            set
            {
                releasePackages = value;

                // A package that is already entering is started or stopped to match the new
                // setting. Every set also re-announces acceptance, even when the value is
                // unchanged.
                if (enteringPackage != null)
                {
                    if (releasePackages)
                    {
                        StartTransportation();
                    }
                    else
                    {
                        StopTransportation();
                    }
                }

                RaisePackageAcceptanceChanged();
            }
            get { return releasePackages; }
        }

        protected override void OnPackageReceived(object sender, PackageEventArgs e)
        {
            base.OnPackageReceived(sender, e);

            e.Package.Despawn();
        }

        public override bool IsReadyToReceivePackage()
        {
            return acceptsPackages && releasePackages;
        }
    }
}
