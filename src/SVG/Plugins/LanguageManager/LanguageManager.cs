/*
 * Holds the active language and its translation dictionary as static state and serves lookups to
 * the UI components. GetText, SwitchLanguage and GetInitialLanguage initialize with the XML reader
 * on first use. SwitchLanguage replaces the dictionary, stores the choice in PlayerPrefs and
 * raises OnLanguageChanged so subscribers refresh. The stored choice is read back by
 * DetermineDefaultLanguage on the next initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SVG.Plugins.LanguageManager.Data;
using SVG.Plugins.LanguageManager.Data.XML;
using UnityEngine;


namespace SVG.Plugins.LanguageManager
{
    public static partial class LanguageManager
    {
        private static ILanguageFileReader _reader;
        private static Dictionary<string, string> _translations;
        private static bool _isInitialized;

        public const string LanguagePlayerPrefsKey = "UserLanguage";

        public static event EventHandler OnLanguageChanged;

        public static SystemLanguage CurrentLanguage { get; private set; }


        /// <summary>
        /// Replaces any previous reader and its translations, and sets CurrentLanguage to the
        /// default language whose translations it loads.
        /// </summary>
        public static void Initialize(ILanguageFileReader reader)
        {
            _reader = reader;

            CurrentLanguage = DetermineDefaultLanguage();
            _translations = _reader.RetrieveTranslations(CurrentLanguage);

            Debug.LogWarning($"Language manager initialized with Reader, current language is {CurrentLanguage}");
            _isInitialized = true;
        }

        /// <summary>
        /// Starts the manager with the default language and the XML files of the loaded localization settings.
        /// </summary>
        public static void Initialize()
        {
            Initialize(new XmlFileReader(XmlLocalization.Instance, DetermineDefaultLanguage()));
        }
        

        public static string GetText(string key)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            // A missing key returns the key itself, so GetText("menu.start") gives "menu.start"
            // when that key is absent. A null key throws.
            if (_translations.TryGetValue(key, out var value)) return value;

            return key;
        }

        public static void SwitchLanguage(SystemLanguage newLanguage)
        {
            Debug.Log($"Switching language to {newLanguage}");
            if (!_isInitialized)
            {
                Initialize();
            }

            // The new language is stored even when the reader has no mapping for it; the
            // dictionary is then empty and every lookup returns its key.
            _translations = _reader.RetrieveTranslations(newLanguage);
            CurrentLanguage = newLanguage;
            PlayerPrefs.SetString(LanguagePlayerPrefsKey, newLanguage.ToString());
            
            // Raised with a null sender only after the dictionary, the current language and the
            // prefs are updated, so handlers that call GetText see the new language.
            OnLanguageChanged?.Invoke(null, EventArgs.Empty);
        }


        public static string DumpTranslations()
        {
            var stringBuilder = new StringBuilder();
            if (_translations is not null)
                foreach (var translation in _translations)
                {
                    stringBuilder.AppendFormat("[{0}] = '{1}' \n", translation.Key, translation.Value);
                }

            return stringBuilder.ToString();
        }
        

     

        /// <summary>
        /// Returns CurrentLanguage after initializing if needed, so after a switch it gives the
        /// language that was switched to.
        /// </summary>
        public static SystemLanguage GetInitialLanguage()
        {
            if (!_isInitialized)
                Initialize();
    
            return CurrentLanguage;
}
        

        private static SystemLanguage DetermineDefaultLanguage()
        {
            SystemLanguage defaultLanguage = Application.systemLanguage;
            
            if (PlayerPrefs.HasKey(LanguagePlayerPrefsKey))
            {
                // A stored value that parses to Unknown falls back to the system language. If
                // parsing fails, TryParse leaves lang at the enum's default value, and that value
                // is returned.
                if (Enum.TryParse(PlayerPrefs.GetString(LanguagePlayerPrefsKey, SystemLanguage.Unknown.ToString()), out SystemLanguage lang) && lang == SystemLanguage.Unknown)
                {
                    lang = defaultLanguage;
                }
                Debug.Log($"Restored language {lang} from player prefs.");
                return lang;
            }

            
            return defaultLanguage;
        }

        
        
    }
}
