/*
 * Mirrors the static LanguageManager in a scene component and exposes Inspector toggles that drive
 * it. It subscribes to the manager's change event on enable and unsubscribes on disable. Start
 * forces initialization, then copies the manager's language and translation dump into public
 * fields. Update treats ForceReset and ForceLanguageSwitch as one-shot buttons.
 */
using SVG.Plugins.LanguageManager.Data.XML;
using UnityEngine;

namespace SVG.Plugins.LanguageManager.Behaviour
{
    /// <summary>
    /// Runs in edit mode too, so the Inspector toggles work without entering Play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class LanguageManagerBehaviour : MonoBehaviour
    {
        [Tooltip("The localization settings to use. Required for working builds!")]
        public XmlLocalization LocalizationSettings;


        [Tooltip("Currently selected or active language.")]
        public SystemLanguage CurrentLanguage = SystemLanguage.Unknown;

        /// <summary>
        /// Meant as an Inspector action button, not as lasting state.
        /// </summary>
        [Tooltip("Force reset of PlayerPrefs and reinitialization of language manager by loading translations for default language.")]
        public bool ForceReset;

        [Tooltip("Force the switch to the language chosen as current language. Useful only in Unity Editor to switch the language!")]
        public bool ForceLanguageSwitch;

        /// <summary>
        /// Filled from DumpTranslations for inspection in the Inspector.
        /// </summary>
        public string CurrentTranslationDump;

        [Tooltip("Enable to get log output if OnLanguageChanged event is fired")]
        public bool LogEvents;
        
        private void OnEnable()
        {
            LanguageManager.OnLanguageChanged += OnLanguageChangedHandler;
        }

        private void OnDisable()
        {
            LanguageManager.OnLanguageChanged -= OnLanguageChangedHandler;
        }

        private void Start()
        {
            // The return value is ignored; the call only ensures the manager is initialized before
            // FollowManager reads it.
            LanguageManager.GetInitialLanguage();
            FollowManager();
        }

        private void FollowManager()
        {
            CurrentLanguage = LanguageManager.CurrentLanguage;
            CurrentTranslationDump = LanguageManager.DumpTranslations();
        }

        /// <summary>
        /// Runs each action toggle once and turns it off again.
        /// </summary>
        private void Update()
        {
            if (ForceReset)
            {
                ForceReset = false;
                // Deleting the stored key makes Initialize fall back to Application.systemLanguage
                // instead of the saved choice.
                PlayerPrefs.DeleteKey(LanguageManager.LanguagePlayerPrefsKey);
                // Initialize raises no OnLanguageChanged event, so FollowManager is called
                // directly.
                LanguageManager.Initialize();
                FollowManager();
            }

            if (ForceLanguageSwitch)
            {
                ForceLanguageSwitch = false;
                // No FollowManager call is needed here, because SwitchLanguage raises
                // OnLanguageChanged, which reaches OnLanguageChangedHandler while this component
                // is enabled.
                LanguageManager.SwitchLanguage(CurrentLanguage);
            }
        }

        private void OnLanguageChangedHandler(object sender, System.EventArgs e)
        {
            FollowManager();
            if (LogEvents)
            {
                // CurrentLanguage was just refreshed by FollowManager, so the log shows the new
                // language.
                Debug.Log($"OnLanguageChanged: {CurrentLanguage}");
            }
        }
    }
   
}
