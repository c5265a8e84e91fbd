using System.Collections.Generic;

namespace SVG.Plugins.LanguageManager.Data.XML
{
    public class XmlLocalization : ResourcesBasedLocalization<XmlLocalization>
    {
        /// <summary>
        /// Every language should appear at most once, because Find only uses the first match.
        /// </summary>
        public List<LanguageTextAsset> FileMappings;
    }
}
