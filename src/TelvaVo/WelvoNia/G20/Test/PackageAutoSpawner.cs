/*
 * Keeps the current conveyor belt fed with packages: the size toggle that is on picks the size,
 * and Simulation's dispenser makes a package whenever the belt can take one. Spawning is tried at
 * Start, when a toggle turns on, and on each PackageReceptionChanged event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.Test
{
    public class PackageAutoSpawner : MonoBehaviour
    {
        #region Editor Assigned Fields

        [Header("GUI Components")] public Toggle[] autoSpawnToggles;

        #endregion

        #region Fields

        /// <summary>
        /// This is the last toggle that was on. Turning it off does not clear it, so spawning goes
        /// on with its size.
        /// </summary>
        private Toggle currentSpawnToggle;

        #endregion

        #region Unity Event Methods

        private void Start()
        {
            Simulation.Instance.PackageReceptionChanged += this.ConveyorBeltOnPackageReceptionChanged;
            foreach (Toggle toggle in this.autoSpawnToggles)
            {
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        this.currentSpawnToggle = toggle;
                        this.TryToSpawnPackage();
                    }
                });
                // This picks up a toggle that is already on in the scene. If several are on, the
                // last one in the array wins.
                if (toggle.isOn)
                {
                    this.currentSpawnToggle = toggle;
                }
            }

            this.TryToSpawnPackage();
        }

        #endregion

        #region Callbacks

        private void ConveyorBeltOnPackageReceptionChanged(object sender, System.EventArgs e)
        {
            this.TryToSpawnPackage();
        }

        #endregion

        #region Private Methods

        private void TryToSpawnPackage()
        {
            // The toggle stays null until one has been on, so nothing spawns before a size is
            // chosen.
            if (Simulation.Instance.CurrentConveyorBelt.CanReceiveNewPackage()
                && this.currentSpawnToggle != null)
            {
                Simulation.Instance.PackageDispenser.CreatePackage(
                    this.currentSpawnToggle.GetComponent<PackageSizeContext>().size);
            }
        }

        #endregion
    }
}
