/*
 * Gives a ScriptableObject type a lazily found static Instance: the first loaded asset of type T.
 * It is looked up again whenever none is cached or the cached one was destroyed.
 */
using System.Linq;
using UnityEngine;

namespace SVG.Plugins.LanguageManager.Data
{
    public class ResourcesBasedLocalization<T> : ScriptableObject where T : ScriptableObject
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
                }
                return _instance;
            }
        }
    
    
    
    }

}
