/*
 * Passes each change of the release toggle to the current belt's EnablePackageRelease. The
 * toggle's starting state is not sent at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.Test
{
    public class PackageReleaser : MonoBehaviour
    {
        #region Editor Assigned Fields

        [Header("GUI Components")] public Toggle releaseToggle;

        #endregion

        private void Start()
        {
            this.releaseToggle.onValueChanged.AddListener((value) => { Simulation.Instance.CurrentConveyorBelt.EnablePackageRelease(value); });
        }
    }
}
