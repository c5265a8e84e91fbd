using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    /// <summary>
    /// Creates packages from prefabs and keeps track of every live package and of the one selected
    /// package.
    /// </summary>
    public class PackageDispenser : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Transform spawnLocation;
        [SerializeField] private GameObject smallPackagePrefab;
        [SerializeField] private GameObject mediumPackagePrefab;
        [SerializeField] private GameObject largePackagePrefab;

        private List<Package> packages = new List<Package>();
        private Package selectedPackage;

        #endregion

        #region Events

        /// <summary>
        /// Is raised when a package was selected or deselected.
        /// </summary>
        public event EventHandler PackageSelectionChanged;

        /// <summary>
        /// Is raised when the number of active packages changed.
        /// </summary>
        public event EventHandler NumberOfPackagesChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new package with the given dimensions.
        /// </summary>
        /// <param name="size">The size of the new package</param>
        public void CreatePackage(PackageSize size)
        {
            switch (size)
            {
                case PackageSize.Small:
                    InstantiatePackage(smallPackagePrefab);
                    break;
                case PackageSize.Medium:
                    InstantiatePackage(mediumPackagePrefab);
                    break;
                case PackageSize.Large:
                    InstantiatePackage(largePackagePrefab);
                    break;
            }

            // Called even for a size with no case, in which case the count is unchanged.
            RaiseNumberOfPackagesChanged();
        }

        /// <summary>
        /// Instantiates and returns the package given as prefab.
        /// </summary>
        /// <param name="prefab"></param>
        private Package InstantiatePackage(GameObject prefab)
        {
            Package newPackage = Instantiate(prefab, spawnLocation, false).GetComponent<Package>();
            newPackage.SelectionChanged += OnPackageSelectionChanged;
            newPackage.Despawning += OnPackageDespawning;
            packages.Add(newPackage);

            return newPackage;
        }

        /// <summary>
        /// Handles the SelectionChanged event.
        /// Toggles between selection and deselection.
        /// Only one package can be selected at a time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPackageSelectionChanged(object sender, PackageEventArgs e)
        {
            // Ignores the deselect echo from a package that was switched off through Deselect
            // because another package took over the selection.
            if (selectedPackage != null && selectedPackage != e.Package && e.Package.IsSelected() == false)
            {
                return;
            }

            if (selectedPackage != null)
            {
                if (selectedPackage == e.Package && selectedPackage.IsSelected() == false)
                {
                    selectedPackage = null;
                    RaisePackageSelectionChanged();
                }
                else if (selectedPackage != e.Package && e.Package.IsSelected() == true)
                {
                    // selectedPackage is replaced before Deselect is called, so the echoed event
                    // falls into the early return instead of clearing the new selection.
                    Package previouslySelected = selectedPackage;
                    selectedPackage = e.Package;
                    previouslySelected.Deselect();
                    RaisePackageSelectionChanged();
                }
            }
            else
            {
                selectedPackage = e.Package;
                RaisePackageSelectionChanged();
            }
        }

        /// <summary>
        /// Handles the despawning of a package.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPackageDespawning(object sender, PackageEventArgs e)
        {
            if (selectedPackage == e.Package)
            {
                selectedPackage = null;
                RaisePackageSelectionChanged();
            }

            // Unsubscribing means a package that has despawned can no longer change selection or
            // the count.
            e.Package.SelectionChanged -= OnPackageSelectionChanged;
            e.Package.Despawning -= OnPackageDespawning;

            packages.Remove(e.Package);
            
            RaiseNumberOfPackagesChanged();
        }

        /// <summary>
        /// Raises the PackageSelectionChanged event.
        /// </summary>
        private void RaisePackageSelectionChanged()
        {
            if (PackageSelectionChanged != null)
            {
                PackageSelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the NumberOfPackagesChanged event.
        /// </summary>
        private void RaiseNumberOfPackagesChanged()
        {
            if (NumberOfPackagesChanged != null)
            {
                NumberOfPackagesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets the selection state and despawns all remainng packages.
        /// </summary>
        public void Reset()
        {
            bool any = IsAnyPackageSelected();

            for (int i = 0; i < packages.Count; i++)
            {
                // Handlers are removed before Despawn so that removing packages in
                // OnPackageDespawning does not change the list while this loop runs over it.
                packages[i].SelectionChanged -= OnPackageSelectionChanged;
                packages[i].Despawning -= OnPackageDespawning;
                packages[i].Despawn();
                packages[i] = null;
            }

            packages.Clear();

            // The flag is read before the loop because the selection is reset only after all
            // packages are gone.
            if (any)
            {
                selectedPackage = null;
                RaisePackageSelectionChanged();
            }

            RaiseNumberOfPackagesChanged();
        }

        /// <summary>
        /// If any package is selected, it will be deselected.
        /// </summary>
        public void DeselectPackages()
        {
            if (selectedPackage != null)
            {
                selectedPackage.Deselect();
            }
        }

        /// <summary>
        /// Retrieves the number of active packages.
        /// </summary>
        /// <returns>The package count</returns>
        public int GetNumberOfActivePackages()
        {
            return packages.Count;
        }

        /// <summary>
        /// Tells whether a package is selected or not.
        /// </summary>
        /// <returns>True, if a package is selected, false if otherwise</returns>
        public bool IsAnyPackageSelected()
        {
            return selectedPackage != null;
        }

        #endregion
    }
}
