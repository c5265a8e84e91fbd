/*
 * Asset type that adds a string identifier to the info panel's title and description.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    [CreateAssetMenu(menuName="G20/SettingsData")]
    public class ControlModuleSettingsData : InfoPanelData
    {
        public string identifier;
    }
}
