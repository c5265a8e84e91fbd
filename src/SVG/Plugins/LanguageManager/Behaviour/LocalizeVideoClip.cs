/*
 * Points a VideoPlayer at a file in StreamingAssets whose name is the translation of a key, so the
 * clip follows the current language. UpdateVideoClip runs in Start, on each language-changed event
 * while the component is enabled, and from SetKey. A clip that was playing keeps playing at the
 * same frame after the swap.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

namespace SVG.Plugins.LanguageManager.Behaviour
{
    [RequireComponent(typeof(VideoPlayer))] 
    public class  LocalizeVideoClip : MonoBehaviour
    {
        [SerializeField] private VideoPlayer _player;
        [SerializeField] private string _fileNameKey = "";

        

        void Awake()
        {
            // Get the VideoPlayer component attached to this GameObject
            _player = GetComponent<VideoPlayer>();
        }

        void Start()
        {
            UpdateVideoClip();
            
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
            // Update the video clip when the language changes
            UpdateVideoClip();
        }
        
        void UpdateVideoClip()
        {
            // Playback state is captured before the URL is replaced, so that a clip that was
            // playing resumes at the same frame in the new language.
            var isPlaying = _player.isPlaying;
            var frame = _player.frame;
            
            // Construct the file path
            string videoFilePath = Path.Combine(Application.streamingAssetsPath, LanguageManager.GetText(_fileNameKey));
            
            // Check if the file exists
            if (File.Exists(videoFilePath))
            {
                // Set the VideoPlayer URL to the found file
                _player.url = videoFilePath;
                
                if (isPlaying)
                {
                    _player.Play();
                    _player.frame = frame;
                }
            }
            else
            {
                // When the file is missing, the player keeps its previous URL.
                Debug.LogError("Video file not found at " + videoFilePath);
            }

            
            
        }
        
        public void SetKey(string key)
        {
            _fileNameKey = key;
            // Update immediately
            UpdateVideoClip();
        }
        
        
    }
}
