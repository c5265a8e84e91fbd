/*
 * Serializable pairing of a language with the text asset that holds its translations.
 */
using UnityEngine;

namespace SVG.Plugins.LanguageManager.Data
{
    [System.Serializable]
    public class LanguageTextAsset
    {
        public SystemLanguage language;
        public TextAsset languageFile;
    }
}
