/*
 * Settings asset that pairs an identifier, title and description with one operating mode.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    [CreateAssetMenu(menuName="G20/OperatingModeData")]
    public class OperatingModeData : ControlModuleSettingsData
    {
        public OperatingMode mode;
    }
}
