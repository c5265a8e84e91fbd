/*
 * An info panel that also shows an identifier for control module settings data, and that drives a
 * sliding layout animation alongside the base show logic.
 */
using TMPro;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20.UI
{
    public class ModuleInfoPanel : InfoPanel
    {
        [SerializeField]
        private TextMeshProUGUI identifier;
        [SerializeField]
        private PanelAnimator layoutAnimator;

        protected override void SetData(InfoPanelData data)
        {
            base.SetData(data);
            if (data is ControlModuleSettingsData)
            {
                identifier.text = (data as ControlModuleSettingsData).identifier;
                identifier.gameObject.SetActive(true);
            }
            else
            {
                identifier.gameObject.SetActive(false);
            }
            // The layout is rebuilt right after the content changes so the panel's height is
            // current; a hidden panel is also moved to its closed position for that height.
            layoutAnimator.UpdateLayoutImmediately(IsShown);
        }

        public override void Show(bool show, bool immediately = false)
        {
            base.Show(show, immediately);
            layoutAnimator.Animate(show);
        }
    }
}
