/*
 * Reads translations from the XML text assets listed in an XmlLocalization asset and caches one
 * dictionary per language. The constructor loads a starting language up front.
 * RetrieveTranslations serves cached dictionaries and loads any other language on its first
 * request.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace SVG.Plugins.LanguageManager.Data.XML
{
    public class XmlFileReader : ILanguageFileReader
    {
        private Dictionary<SystemLanguage, Dictionary<string, string>> _languageCache;
        private readonly XmlLocalization _xmlSettings;

        public XmlFileReader(XmlLocalization xmlSettings, SystemLanguage defaultLanguage)
        {
            _xmlSettings = xmlSettings;
            _languageCache = new Dictionary<SystemLanguage, Dictionary<string, string>>();

            var defaultLanguageAsset =
                _xmlSettings.FileMappings.Find(x => x.language == defaultLanguage);
            // Fallback order is the requested default, then English, then the first mapping. The
            // dictionary is cached under the mapping's own language, so after a fallback the
            // default language itself stays uncached.
            if (defaultLanguageAsset == null)
            {
                defaultLanguageAsset = _xmlSettings.FileMappings.Find(x => x.language == SystemLanguage.English);
                if (defaultLanguageAsset == null && _xmlSettings.FileMappings.Count > 0)
                {
                    defaultLanguageAsset = _xmlSettings.FileMappings[0];
                }
            }
            if (!LoadAndAddToCache(defaultLanguageAsset))
            {
                // With no usable mapping, the default language gets an empty dictionary, and every
                // lookup through LanguageManager then returns its key.
                _languageCache[defaultLanguage] = new Dictionary<string, string>();
            }
        }

        
        /// <returns>false, wenn nichts geladen wurde.</returns>
        private bool LoadAndAddToCache(LanguageTextAsset languageTextAsset)
        {
            if (languageTextAsset == null)
            {
                return false;
            }
            var dict = LoadFile(languageTextAsset.languageFile);
            _languageCache[languageTextAsset.language] = dict;
            return true;
        }

        private static Dictionary<string, string> LoadFile(TextAsset languageFile)
        {
            var xmlDocument = new XmlDocument();
            // No external entities or DTDs are resolved while parsing.
            xmlDocument.XmlResolver = null;
            // A missing or blank asset leaves the document empty, which yields an empty
            // dictionary.
            if (languageFile != null && !string.IsNullOrWhiteSpace(languageFile.text))
            {
                xmlDocument.LoadXml(languageFile.text);
            }
            var nodeList = xmlDocument.SelectNodes("textResources/text");
            var dict = new Dictionary<string, string>();
            foreach (XmlNode xmlNode in nodeList)
            {
                // Each text element needs a key attribute, and a repeated key makes Add throw.
                dict.Add(xmlNode.Attributes["key"].Value, xmlNode.InnerText);
            }

            return dict;
        }
        
        public Dictionary<string, string> RetrieveTranslations(SystemLanguage language)
        {
            if (_languageCache.TryGetValue(language, out var dict))
            {
                return dict;
            }

            var languageTextAsset =
                _xmlSettings.FileMappings.Find(x => x.language == language);
            if (LoadAndAddToCache(languageTextAsset))
            {
                return _languageCache[language];
            }
            
            // A language with no mapping gets a fresh empty dictionary that is not cached, so it
            // is looked up again on every call.
            return new Dictionary<string, string>();
        }
    }
}
