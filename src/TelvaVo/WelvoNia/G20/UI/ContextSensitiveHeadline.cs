/*
 * Shows a headline naming the selected operating mode and a subline hint telling the user what to
 * do next. Show(OperatingModeData) and UpdateHeadline store the mode data, and UpdateSubline then
 * reads it to pick one of three hints. The headline is rebuilt on every language change because it
 * is assembled by joining several localized texts. A hint replays its highlight when it replaces
 * the subline text, and again whenever the panel is shown through Show(bool).
 */
using System;
using SVG.Plugins.LanguageManager;
using TMPro;
using UnityEngine;
using SVG.Plugins.LanguageManager.Behaviour;

namespace TelvaVo.WelvoNia.G20.UI
{
    public class ContextSensitiveHeadline: GuiPanel
    {
        [SerializeField]
        private string modePrefixKey;
        [SerializeField]
        private TextMeshProUGUI headline;
        [SerializeField]
        private LocalizeTmpText subline;
        [SerializeField]
        private Hint addPackageHint;
        [SerializeField]
        private Hint selectImplementedModeHint;
        [SerializeField]
        private Hint changeModeHint;

        private OperatingModeData currentModeData;
        private Hint currentHint;

        /// <summary>
        /// This subscription to the static language event is paired with the one removed in
        /// OnDisable, so a disabled panel receives no language changes.
        /// </summary>
        private void OnEnable()
        {
            LanguageManager.OnLanguageChanged += OnLangageChanged;
        }

        private void OnDisable()
        {
            LanguageManager.OnLanguageChanged -= OnLangageChanged;
        }

        /// <summary>
        /// Needs currentModeData to be set first by UpdateHeadline or Show(OperatingModeData). An
        /// unavailable mode takes priority over an empty dispenser, which takes priority over the
        /// default change-mode hint.
        /// </summary>
        public void UpdateSubline()
        {
            if(currentModeData.mode == OperatingMode.Unavailable)
            {
                SetHint(selectImplementedModeHint);
            }
            else if(Simulation.Instance.PackageDispenser.GetNumberOfActivePackages() == 0)
            {
                SetHint(addPackageHint);
            }
            else
            {
                SetHint(changeModeHint);
            }
        }

        public override void Show(bool show, bool immediately = false)
        {
            base.Show(show, immediately);
            if(currentHint != null)
            {
                currentHint.PlayHighlight();
            }
        }

        public void Show(OperatingModeData selectedMode)
        {
            base.Show(true, false);
            UpdateHeadline(selectedMode);
            UpdateSubline();
        }

        public void UpdateHeadline(OperatingModeData data)
        {
            currentModeData = data;
            SetHeadline(data);
        }

        private void OnLangageChanged(object sender, EventArgs e)
        {
            if(currentModeData != null)
            {
                UpdateHeadline(currentModeData);
            }
        }

        private void SetHeadline(OperatingModeData data)
        {
            // Example: if the prefix key resolves to "Mode", the identifier is "2" and the title
            // resolves to "Pump", the headline reads S3, Mode 2: Pump.
            headline.text = "S3" + ", " + LanguageManager.GetText(modePrefixKey) + " " + data.identifier + ": " + LanguageManager.GetText(data.title);
        }

        private void SetHint(Hint userHint)
        {
            currentHint = userHint;
            // Comparing keys keeps repeated UpdateSubline calls, such as one per package count
            // change, from replaying the highlight while the hint stays the same.
            if (!subline.GetKey().Equals(userHint.GetTextKey()))
            {
                subline.SetKey(userHint.GetTextKey());
                userHint.PlayHighlight();
            }
        }
    }
}
