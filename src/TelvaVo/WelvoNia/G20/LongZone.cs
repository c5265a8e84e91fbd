/*
 * Zone that adds each package once, listens for despawn only on packages that are not Large, then
 * re-announces acceptance.
 */
using System;
using System.Linq;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class LongZone : Zone
    {
        protected override void HandlePackage(Package package)
        {
            if (!activePackages.Contains(package))
            {
                activePackages.Add(package);
                if (package.Size != PackageSize.Large)
                {
                    package.Despawning += OnPackageDespawn;
                }
                RaisePackageAcceptanceChanged();
            }
        }
    }
}
