/*
 * Keeps a legacy UI Text label showing the translation of a stored key. The text is refreshed in
 * Start, on each language-changed event received between OnEnable and OnDisable, and at once when
 * SetKey changes the key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SVG.Plugins.LanguageManager.Behaviour
{
    [RequireComponent(typeof(Text))]
    public class LocalizeUnityText : MonoBehaviour
    {
        [SerializeField] private Text _textLabel;
        [SerializeField] private string _textKey = "";
        
        
        private void Awake()
        {
            _textLabel = GetComponent<Text>();
        }

        private void Start()
        {
            _textLabel.text = LanguageManager.GetText(_textKey);
        }

        private void OnEnable()
        {
            LanguageManager.OnLanguageChanged += OnLanguageChangedHandler;
        }

        private void OnDisable()
        {
            // The event is static, so without unsubscribing a disabled or destroyed component
            // would stay referenced and keep being called.
            LanguageManager.OnLanguageChanged -= OnLanguageChangedHandler;
        }

        private void OnLanguageChangedHandler(object sender, EventArgs e)
        {
            _textLabel.text = LanguageManager.GetText(_textKey);
        }
        
        public void SetKey(string key)
        {
            _textKey = key;
            // Update immediately
            _textLabel.text = LanguageManager.GetText(_textKey);
        }
        
        
    }
}
