/*
 * Presents one operating mode entry. At Start it reads the mode data from the required
 * InfoPanelContext, shows the identifier and the localized title, and sets the animator's
 * isImplemented flag. Highlight fires the animator's highlight trigger after a delay, which
 * OperatingModeMenu staggers across the implemented buttons.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using SVG.Plugins.LanguageManager.Behaviour;
using System;

namespace TelvaVo.WelvoNia.G20.UI {

    [RequireComponent(typeof(InfoPanelContext))]
    public class OperatingModeButton : MonoBehaviour
    {
        [SerializeField]
        private Animator highlightAnimator;
        [SerializeField]
        private TextMeshProUGUI identifier;
        [SerializeField]
        private LocalizeTmpText label;

        private OperatingModeData currentData;
        private Coroutine highlightRoutine;

        void Start()
        {
            var context = GetComponent<InfoPanelContext>();
            // Falls back to an Animator on this object when none is assigned.
            if (!highlightAnimator)
            {
                highlightAnimator = GetComponent<Animator>();
            }
            context.ContextChanged += OnContextChanged;
            UpdateRepresentation(context.Data as OperatingModeData);
        }

        private void OnContextChanged(object sender, System.EventArgs e)
        {
            Debug.Log("settings context " + name);
        }

        private void UpdateRepresentation(OperatingModeData data)
        {
            // The comparison is by reference, so the same data object is applied only once; data
            // must not be null.
            if(currentData != data)
            {
                currentData = data;

                identifier.text = data.identifier;
                label.SetKey(data.title);
                highlightAnimator.SetBool("isImplemented", data.mode != OperatingMode.Unavailable);
            }
        }

        private IEnumerator HighlightAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            highlightAnimator.SetTrigger("highlight");
        }

        public void Highlight(float delay = 0.0f)
        {
            // Stopping the pending routine lets a new call replace the old delay, so reopening the
            // menu quickly does not fire the trigger twice.
            if(highlightRoutine != null)
            {
                StopCoroutine(highlightRoutine);
            }
            highlightRoutine = StartCoroutine(HighlightAfterDelay(delay));
        }

        public OperatingModeData GetData()
        {
            return currentData;
        }
    }
}
