/*
 * Asset holding a title and a description, creatable from the editor's asset menu.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    [CreateAssetMenu(menuName="G20/InfoPanelData")]
    public class InfoPanelData : ScriptableObject
    {
        public string title;
        /// <summary>
        /// Edited in the inspector as a text area of five to ten lines.
        /// </summary>
        [TextArea(5, 10)] public string description;
    }
}
