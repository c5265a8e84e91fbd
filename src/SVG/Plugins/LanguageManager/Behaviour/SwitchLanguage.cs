/*
 * Switches LanguageManager to a configured language, either when ExecuteSwitch is called, for
 * example from a button, or when a Toggle on the same object is turned on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SVG.Plugins.LanguageManager.Behaviour
{
    public class SwitchLanguage : MonoBehaviour
    {
        [SerializeField, Tooltip("The language to select at LanguageManager when Switch() is executed")]
        private SystemLanguage _language = SystemLanguage.Unknown;

        private Toggle _languageToggle;
        
        void Start()
        {
           _languageToggle = GetComponent<Toggle>();
           if (_languageToggle != null)
           {
               _languageToggle.onValueChanged.AddListener(ExecuteSwitch);
               
               var initialLang = LanguageManager.GetInitialLanguage();
               // The listener is already attached, so turning the toggle on here fires
               // onValueChanged, which calls ExecuteSwitch. The current language is then switched
               // to again and every listener refreshes.
               if (initialLang == _language && !_languageToggle.isOn)
               {
                   _languageToggle.isOn = true;
               }
               

           }
           

        }
        
        public void ExecuteSwitch()
        {
            LanguageManager.SwitchLanguage(_language);
        }

        public void ExecuteSwitch(bool doSelect)
        {
            if (doSelect)
            {
                LanguageManager.SwitchLanguage(_language);
            }
        }

    }
}
