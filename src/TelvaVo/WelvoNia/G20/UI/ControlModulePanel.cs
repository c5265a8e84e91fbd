/*
 * Coordinates the control area: a toggle that opens the operating mode menu, child
 * InfoPanelContext toggles that open the info panel, and a detail button that raises
 * DetailButtonPressed. Opening either the mode menu or an info toggle hides the other. If the info
 * panel closes while an unavailable mode is selected, the mode menu reopens; selecting such a mode
 * also blurs the background and hides the detail button. Hiding the panel closes everything it
 * opened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
    public class ControlModulePanel : GuiPanel
    {
        [SerializeField]
        private Toggle operatingModeMenuToggle;
        [SerializeField]
        private OperatingModeMenu operatingModeMenu;
        [SerializeField]
        private InfoPanel infoPanel;
        [SerializeField]
        private Button detailViewButton;

        public event EventHandler DetailButtonPressed;

        /// <summary>
        /// The non-mode info toggle that is currently on, remembered so it can be switched off when
        /// the info panel closes.
        /// </summary>
        private Toggle openedInfoToggle;
        private Animator detailButtonAnimator;

        public OperatingModeMenu OperatingModeMenu
        {
            get => operatingModeMenu;

            private set => operatingModeMenu = value;
        }

        /// <summary>
        /// Cached in Awake, before any Start runs, so ShowDetailButton has it whichever Start runs
        /// first.
        /// </summary>
        private void Awake()
        {
            detailButtonAnimator = detailViewButton.GetComponent<Animator>();
        }
        protected override void Start()
        {
            base.Start();

            operatingModeMenuToggle.onValueChanged.AddListener((bool value) => { OnOperatingModeMenuToggled(value); });

            // Initialize is guarded, so the entries are built only once even though the menu's own
            // Start also calls it. The Closed subscription keeps the mode toggle in step when the
            // menu's close button hides the menu.
            operatingModeMenu.Initialize();
            operatingModeMenu.Closed += OnModeMenuClosed;
            infoPanel.Closed += OnInfoPanelClosed;
            detailViewButton.onClick.AddListener(() => { OnDetailButtonPressed(); });

            // The true argument includes inactive children, so toggles that start hidden are wired
            // too; each lambda captures its own context.
            var infoPanelContexts = GetComponentsInChildren<InfoPanelContext>(true);
            foreach (InfoPanelContext context in infoPanelContexts)
            {
                context.GetComponent<Toggle>().onValueChanged.AddListener((bool value) => { OnInfoPanelToggled(value, context); });
            }
        }

        private void OnInfoPanelClosed(object sender, EventArgs e)
        {
            ResetInfoToggle();
            if(operatingModeMenu.GetSelectedModeData().mode == OperatingMode.Unavailable)
            {
                // Setting isOn to true also fires the toggle's listener if the value changes, and
                // that listener hides the info panel and shows the menu.
                operatingModeMenuToggle.isOn = true;
                operatingModeMenu.Show(true);
            }
        }

        private void OnModeMenuClosed(object sender, EventArgs e)
        {
            operatingModeMenuToggle.isOn = false;
        }

        private void OnOperatingModeMenuToggled(bool open)
        {

            if (open)
            {
                infoPanel.Show(false);
                operatingModeMenu.Show(true);
            }
        }

        private void OnDetailButtonPressed()
        {
            if (DetailButtonPressed != null)
            {
                DetailButtonPressed(this, EventArgs.Empty);
            }
        }

        private void OnInfoPanelToggled(bool open, InfoPanelContext context)
        {
            if (open)
            {
                operatingModeMenu.Show(false);
                if (operatingModeMenuToggle.isOn)
                {
                    operatingModeMenuToggle.isOn = false;
                }
                infoPanel.Show(context.Data);
                // Mode entries only set the blur, which is on for an unavailable mode; they are
                // not stored in openedInfoToggle.
                if (context.Data is OperatingModeData)
                {
                    BlurBackground((context.Data as OperatingModeData).mode == OperatingMode.Unavailable);
                }
                else
                {
                    openedInfoToggle = context.GetComponent<Toggle>();
                }
            }
        }

        private void BlurBackground(bool blur)
        {
            animator.SetBool("blurBackground", blur);
            ShowDetailButton(!blur);
        }

        private void ResetInfoToggle()
        {
            // Only a toggle that is still on is switched off and forgotten. Setting isOn to false
            // fires its listener with false, which OnInfoPanelToggled ignores.
            if (openedInfoToggle != null && openedInfoToggle.isOn)
            {
                openedInfoToggle.isOn = false;
                openedInfoToggle = null;
            }
        }

        private void CloseOpenedPanels()
        {
            operatingModeMenu.Show(false);
            operatingModeMenuToggle.isOn = false;
            infoPanel.Show(false);
            ResetInfoToggle();
        }
        
        public override void Show(bool show, bool immediately = false)
        {
            base.Show(show, immediately);
            if (!show)
            {
                CloseOpenedPanels();
            }
            ShowDetailButton(show && operatingModeMenu.GetSelectedModeData().mode != OperatingMode.Unavailable);
        }

        public void ShowDetailButton(bool show)
        {
            // Prefers animating the button through its Animator's show parameter, and falls back
            // to activating or deactivating the GameObject.
            if (detailButtonAnimator)
            {
                detailButtonAnimator.SetBool("show", show);
            }
            else
            {
                detailViewButton.gameObject.SetActive(show);
            }
        }

        public void Reset()
        {
            operatingModeMenu.ResetSelection();
        }
    }
}
