/*
 * First zone of a belt: it picks up packages through its trigger and accepts a new one only while
 * it is handling none.
 */
using System;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class StartZone : Zone
    {
        private void OnTriggerEnter(Collider other)
        {
            var package = other.GetComponent<Package>();

            if (package != null && !activePackages.Contains(package))
            {
                PrepareForPackageDelivery(package);
                HandlePackage(package);
                // The package is also announced to the next zone straight away when that zone can
                // take it.
                if (nextZone != null && nextZone.IsReadyToReceivePackage())
                {
                    nextZone.PrepareForPackageDelivery(package);
                }
                RaisePackageAcceptanceChanged();
            }
        }

        public override bool IsReadyToReceivePackage()
        {
            return !IsHandlingPackages();
        }
    }
}
