/*
 * Trigger sensor that reports packages passing through it. Entry and exit of a package that is not
 * despawning raise PackageEntered and PackageExited and hide or show the optional tailEnd object.
 * While a package is inside, the sensor listens for its despawn, so a package removed inside the
 * beam is forgotten and still restores tailEnd.
 */
using System;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class LaserSensor : MonoBehaviour
    {
        [SerializeField] private GameObject tailEnd;

        private Package enteredPackage;

        public event EventHandler<PackageEventArgs> PackageEntered;
        public event EventHandler<PackageEventArgs> PackageExited;

        private void OnTriggerEnter(Collider other)
        {
            var package = other.GetComponent<Package>();
            if (package != null && !package.IsDespawning())
            {
                RaiseEvent(PackageEntered, package);
                enteredPackage = package;
                // Needed because despawning packages are ignored on exit; without this
                // subscription, tailEnd would stay hidden.
                enteredPackage.Despawning += EnteredPackageOnDespawning;
                if (tailEnd)
                {
                    tailEnd.SetActive(false);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var package = other.GetComponent<Package>();
            
            if (package != null && !package.IsDespawning())
            {
                RaiseEvent(PackageExited, package);
                if (enteredPackage != null)
                {
                    enteredPackage.Despawning -= EnteredPackageOnDespawning;
                    enteredPackage = null;
                }
                if (tailEnd)
                {
                    tailEnd.SetActive(true);
                }
            }
        }

        private void EnteredPackageOnDespawning(object sender, PackageEventArgs e)
        {
            e.Package.Despawning -= EnteredPackageOnDespawning;
            enteredPackage = null;
            if (tailEnd)
            {
                tailEnd.SetActive(true);
            }
        }

        private void RaiseEvent(EventHandler<PackageEventArgs> eventHandler, Package package)
        {
            if (eventHandler != null)
            {
                eventHandler(this, new PackageEventArgs(package));
            }
        }
    }
}
