/*
 * Keeps a TextMeshPro label showing the translation of a stored key. The text is set once in
 * Start, again on each language-changed event received while the component is enabled, and
 * immediately whenever SetKey assigns a new key.
 */
using System;
using TMPro;
using UnityEngine;

namespace SVG.Plugins.LanguageManager.Behaviour
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizeTmpText : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _textLabel;
        [SerializeField] private string _textKey = "";

        private void Awake()
        {
            // Replaces any label assigned in the Inspector with the TextMeshProUGUI on this same
            // object, which RequireComponent guarantees exists.
            _textLabel = GetComponent<TextMeshProUGUI>();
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

        public string GetKey()
        {
            return _textKey;
        }
        
    }
}
