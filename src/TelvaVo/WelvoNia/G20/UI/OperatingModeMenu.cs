/*
 * Builds and runs the operating mode selection menu. Initialize creates one toggle per menuEntries
 * item under a shared ToggleGroup, collects the implemented entries for highlighting, and
 * remembers the entry that matches Simulation.Instance.InitialMode. It runs once, from whichever
 * of ControlModulePanel.Start, this Start or GetSelectedModeData comes first. Turning a toggle on
 * records the selection, rotates the mode indicator and raises OperatingModeSelected. Show does
 * not call the base: it slides the panel through PanelAnimator, switches interaction on or off and
 * staggers the highlights.
 */
using System;
using System.Collections.Generic;
using TelvaVo.WelvoNia.G20;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
    public class OperatingModeMenu : GuiPanel
    {
        [SerializeField]
        private GameObject modeTogglePrefab;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private OperatingModeData[] menuEntries;
        [SerializeField]
        private ModeIndicator modeIndicator;
        [SerializeField]
        private PanelAnimator panelAnimator;
        [SerializeField]
        private float highlightDelayPerEntry = 0.4f;

        public event EventHandler<InfoPanelDataEventArgs> OperatingModeSelected;

        private object lockObject = new object();
        private bool hasBeenInitialized;
        private Toggle initialToggle;
        private ToggleGroup group;
        private OperatingModeData selectedModeData;
        private CanvasGroup canvasGroup;

        private List<OperatingModeButton> implementedModeButtons = new List<OperatingModeButton>();

        void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup)
            {
                // Visibility comes from sliding and from the interactable and blocksRaycasts flags
                // set in Show, so alpha is kept at 1.
                canvasGroup.alpha = 1.0f;
            }
            if (!animator)
            {
                animator = GetComponent<Animator>();
            }
            if (!hasBeenInitialized)
            {
                Initialize();
            }
            ResetSelection();
            closeButton.onClick.AddListener(() => { Show(false); });
            // If the PanelAnimator's Start has not run yet, its rect is null and this call does
            // nothing.
            panelAnimator.UpdateLayoutImmediately(IsShown);
        }

        public void Initialize()
        {
            lock (lockObject)
            {
                if (!hasBeenInitialized)
                {
                    group = GetComponent<ToggleGroup>();
                    foreach (OperatingModeData data in menuEntries)
                    {
                        GameObject toggleObject = Instantiate(modeTogglePrefab, transform);
                        toggleObject.GetComponent<InfoPanelContext>().Data = data;
                        Toggle toggle = toggleObject.GetComponent<Toggle>();
                        toggle.group = group;
                        toggle.onValueChanged.AddListener((bool value) => { OnOperatingModeToggled(value, data); });
                        if (data.mode != OperatingMode.Unavailable)
                        {
                            implementedModeButtons.Add(toggleObject.GetComponent<OperatingModeButton>());
                        }
                        // If several entries match the initial mode, the last one wins.
                        // ResetSelection needs at least one match, because otherwise initialToggle
                        // stays null.
                        if (data.mode == Simulation.Instance.InitialMode)
                        {
                            initialToggle = toggle;
                            selectedModeData = data;
                        }
                    }
                    hasBeenInitialized = true;
                }
            }
        }


        private void OnOperatingModeToggled(bool isOn, OperatingModeData data)
        {
            if (isOn)
            {
                selectedModeData = data;
                // data.identifier must parse as an integer, or Int32.Parse throws. The parsed
                // value sets how many angle steps the indicator turns; for example, "2" gives
                // twice the angle.
                modeIndicator.SetRotation(Int32.Parse(data.identifier));
                RaiseOperatingModeSelected(data);
                // Hiding the close button while an unavailable mode is selected keeps the menu's
                // own close button from dismissing it until an implemented mode is chosen.
                closeButton.gameObject.SetActive(data.mode != OperatingMode.Unavailable);
            }
        }

        private void RaiseOperatingModeSelected(OperatingModeData data)
        {
            if (OperatingModeSelected != null)
            {
                OperatingModeSelected(this, new InfoPanelDataEventArgs(data));
            }
        }

        public OperatingModeData GetSelectedModeData()
        {
            if (!hasBeenInitialized)
            {
                Initialize();
            };
            return selectedModeData;
        }

        public void ResetSelection()
        {
            // Turning every toggle off first makes isOn = true a real change. The listener
            // therefore runs and raises OperatingModeSelected even if the initial toggle was
            // already on.
            group.SetAllTogglesOff();
            initialToggle.isOn = true;
            selectedModeData = initialToggle.GetComponent<InfoPanelContext>().Data as OperatingModeData;
        }

        public override void Show(bool show, bool immediately = false)
        {
            IsShown = show;
            if (show)
            {
                RaiseOpened();
            }
            else
            {
                RaiseClosed();
            }
            if (canvasGroup)
            {
                canvasGroup.interactable = show;
                canvasGroup.blocksRaycasts = show;
            }
            panelAnimator.Animate(show);
            if(show)
            {
                // Each button's delay grows by highlightDelayPerEntry; with the default 0.4, three
                // buttons highlight at 0, 0.4 and 0.8 seconds.
                for(int i = 0; i < implementedModeButtons.Count; i++)
                {
                    implementedModeButtons[i].Highlight(i * highlightDelayPerEntry);
                }
            }
        }
    }
}
