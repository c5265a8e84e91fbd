/*
 * Drives a manual test GUI. The add button dispenses a medium package, the toggle switches package
 * release, and the button is enabled only while the referenced belt can take a package.
 */
using TelvaVo.WelvoNia.G20.Test;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.Testing
{
    public class PackageGuiDummy : MonoBehaviour
    {
        #region Editor Assigned Fields

        [Header("Scene References")]
        public ConveyorBelt conveyorBelt;
        public PackageDispenser packageDispenser;

        [Header("GUI Components")]
        public Button addButton;
        public Toggle releaseToggle;

        #endregion

        #region Unity Event Methods

        private void Start()
        {
            this.addButton.onClick.AddListener(() => { this.packageDispenser.CreatePackage(PackageSize.Medium); });
            this.releaseToggle.onValueChanged.AddListener((value) => { this.conveyorBelt.EnablePackageRelease(value); });
            Simulation.Instance.PackageReceptionChanged += this.OnConveyorBeltPackageReceptionChanged;
        }

        #endregion

        #region Callbacks

        private void OnConveyorBeltPackageReceptionChanged(object sender, System.EventArgs e)
        {
            // This runs only when reception changes, so the button keeps its scene state until the
            // first event.
            this.addButton.interactable = this.conveyorBelt.CanReceiveNewPackage();
        }

        #endregion
    }
}
