/*
 * Contract for loading the key-to-text translations of a single language.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SVG.Plugins.LanguageManager.Data
{
    public interface ILanguageFileReader
    {
        Dictionary<string, string> RetrieveTranslations(SystemLanguage language);
    }
}
