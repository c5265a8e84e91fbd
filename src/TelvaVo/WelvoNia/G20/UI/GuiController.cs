/*
 * Top-level UI coordinator that wires panel events to the simulation and to each other. Start
 * locks landscape orientation, subscribes to the panel and simulation events, and shows the main
 * interface without the intro video. The info panel and the reset dialog pause the simulation and
 * hide the headline; closing them resumes the simulation unless the user has paused it through a
 * selected package or the pause toggle. The detail view is a timed sequence: the panels hide, the
 * camera blends in after detailZoomDelay, and on close the panels return only after the camera
 * blend duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI {
    public class GuiController : MonoBehaviour
    {
        [SerializeField]
        private CameraManager cameraManager;
        /// <summary>
        /// Seconds between hiding the panels and starting the camera move into the detail view.
        /// </summary>
        [SerializeField]
        private float detailZoomDelay = 0.3f;

        [Header("Panels")]
        [SerializeField]
        private PackageMenu packageMenu;
        [SerializeField]
        private GuiPanel header;
        [SerializeField]
        private VideoPanel videoPanel;
        [SerializeField]
        private ControlModulePanel controlModulePanel;
        [SerializeField]
        private MainMenu mainMenu;
        [SerializeField]
        private InfoPanel infoPanel;
        [SerializeField]
        private ModuleDetailView detailView;
        [SerializeField]
        private ResetDialog resetDialog;
        [SerializeField]
        private ContextSensitiveHeadline headlinePanel;

        [Header("Editor only")]
        [SerializeField]
        private ToggleGroup autoPackageSpawnToggleGroup;

        private void Start()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;

            resetDialog.ResetTriggered += OnResetTriggered;
            resetDialog.Closed += OnResetDialogClosed;
            packageMenu.EntrySelected += OnPackageEntrySelected;
            packageMenu.ReleaseStateChanged += OnPackageReleaseChanged;
            Simulation.Instance.PackageReceptionChanged += OnPackageReceptionChanged;
            Simulation.Instance.PackageDispenser.NumberOfPackagesChanged += OnNumberOfPackagesChanged;
            videoPanel.VideoEnded += OnIntroVideoEnded;
            videoPanel.ControlsOpened += OnVideoControlsOpened;
            videoPanel.ControlsClosed += OnVideoControlsClosed;

            mainMenu.InfoButtonPressed += OnInfoButtonPressed;
            mainMenu.VideoButtonPressed += OnVideoButtonPressed;
            mainMenu.ResetButtonPressed += OnResetButtonPressed;

            controlModulePanel.OperatingModeMenu.OperatingModeSelected += OnOperatingModeChanged;
            controlModulePanel.DetailButtonPressed += OnDetailButtonPressed;

            infoPanel.Closed += OnInfoPanelClosed;

            // Destroyed whenever it is assigned, so the automatic spawn toggles never stay in the
            // running scene.
            if (autoPackageSpawnToggleGroup)
            {
                Destroy(autoPackageSpawnToggleGroup.gameObject);
            }

            // Passing false shows the control, main and package panels and the headline for the
            // selected mode, with the video hidden.
            ShowIntro(false);
        }

        private void OnIntroVideoEnded(object sender, System.EventArgs e)
        {
            ShowIntro(false);
            headlinePanel.Show(controlModulePanel.OperatingModeMenu.GetSelectedModeData());
        }

        private void OnVideoControlsClosed(object sender, System.EventArgs e)
        {
            // Hides the header again only while the video is still shown; once the video is
            // closed, the header stays visible.
            if (videoPanel.IsShown)
            {
                header.Show(false);
            }
        }

        private void OnVideoControlsOpened(object sender, System.EventArgs e)
        {
            header.Show(true);
        }

        private void OnInfoButtonPressed(object sender, InfoPanelDataEventArgs e)
        {
            // Captured before hiding the dialog, because afterwards IsShown could no longer tell
            // whether one overlay is replacing the other.
            bool resetDialogWasShown = resetDialog.IsShown;
            resetDialog.Show(false);
            detailView.Show(false);
            infoPanel.Show(e.Data, resetDialogWasShown);

            HideHeadlineOnBlurOverlayEnter();
            Simulation.Instance.Pause(true);
        }

        private void OnVideoButtonPressed(object sender, System.EventArgs e)
        {
            // Resets first, so the video starts from the initial mode with an empty dispenser.
            ResetSimulation();
            ShowIntro(true);
        }

        private void OnResetButtonPressed(object sender, System.EventArgs e)
        {
            bool infoPanelWasShown = infoPanel.IsShown;
            infoPanel.Show(false);
            resetDialog.Show(true, infoPanelWasShown);
            detailView.Show(false);

            HideHeadlineOnBlurOverlayEnter();
            Simulation.Instance.Pause(true);
        }

        private void OnDetailButtonPressed(object sender, System.EventArgs e)
        {
            // Hides the belt's panel before the delayed camera move. The coroutine then switches
            // the orbit and passes the blend duration to the detail view.
            Simulation.Instance.CurrentConveyorBelt.ShowPanel(false);
            SetPanelsVisibilityDuringDetailView(true);
            StartCoroutine(SwitchToDetailViewAfterDelay());
        }

        private void OnDetailViewClosed(object sender, System.EventArgs e)
        {
            cameraManager.SwitchToDefaultOrbit();
            // Unsubscribing here pairs with the subscription in SwitchToDetailViewAfterDelay, so
            // each visit adds exactly one handler and this handler never runs twice for one visit.
            detailView.Closed -= OnDetailViewClosed;
            detailView.Show(false);
            StartCoroutine(ReturnFromDetailViewAfterDelay());
        }


        private IEnumerator SwitchToDetailViewAfterDelay()
        {
            yield return new WaitForSeconds(detailZoomDelay);
            cameraManager.SwitchToDetailViewOrbit();
            detailView.Show(cameraManager.GetBlendDuration());
            detailView.Closed += OnDetailViewClosed;
        }


        private IEnumerator ReturnFromDetailViewAfterDelay()
        {
            // Waits out the camera blend back to the default orbit before restoring the belt panel
            // and the other panels.
            yield return new WaitForSeconds(cameraManager.GetBlendDuration());
            Simulation.Instance.CurrentConveyorBelt.ShowPanel(true);
            SetPanelsVisibilityDuringDetailView(false);
        }

        private void OnPackageReleaseChanged(object sender, BoolEventArgs e)
        {
            Simulation.Instance.CurrentConveyorBelt.EnablePackageRelease(e.Value);
        }

        private void OnPackageEntrySelected(object sender, PackageSizeEventArgs e)
        {
            SpawnPackage(e.Size);
        }

        private void OnPackageReceptionChanged(object sender, System.EventArgs e)
        {
            packageMenu.EnablePackageCreation(Simulation.Instance.CurrentConveyorBelt.CanReceiveNewPackage());
        }

        private void OnNumberOfPackagesChanged(object sender, System.EventArgs e)
        {
            headlinePanel.UpdateSubline();
        }

        private void OnResetDialogClosed(object sender, System.EventArgs e)
        {
            // The simulation stays paused while a package is selected or the pause toggle is on,
            // so closing the dialog does not undo the user's own pause.
            if(!IsSimulationPausedByUser())
            {
                Simulation.Instance.Pause(false);
            }
            ShowHeadlineOnBlurOverlayExit();
        }

        private void OnResetTriggered(object sender, System.EventArgs e)
        {
            ResetSimulation();
        }

        private void OnInfoPanelClosed(object sender, System.EventArgs e)
        {
            ShowHeadlineOnBlurOverlayExit();
            if (!IsSimulationPausedByUser())
            {
                Simulation.Instance.Pause(false);
            }
        }

        /// <summary>
        /// Switching mode clears the package menu and the dispenser, updates the headline and the
        /// simulation's mode, and offers the package menu only for an implemented mode.
        /// </summary>
        private void OnOperatingModeChanged(object sender, InfoPanelDataEventArgs e)
        {
            packageMenu.Reset();
            OperatingModeData data = e.Data as OperatingModeData;
            headlinePanel.UpdateHeadline(data);
            Simulation.Instance.PackageDispenser.Reset();
            Simulation.Instance.OperatingMode = data.mode;
            packageMenu.Show(data.mode != OperatingMode.Unavailable);
        }

        private void SetPanelsVisibilityDuringDetailView(bool isDetailViewActive)
        {
            controlModulePanel.ShowDetailButton(!isDetailViewActive);
            packageMenu.Show(!isDetailViewActive);
            controlModulePanel.Show(!isDetailViewActive);
            // The headline also stays hidden while the intro video is on screen.
            headlinePanel.Show(!isDetailViewActive && !videoPanel.IsShown);
        }

        private void HideHeadlineOnBlurOverlayEnter()
        {
            headlinePanel.Show(false); 
        }

        private void ShowHeadlineOnBlurOverlayExit()
        {
            // The headline comes back only when neither the detail view nor the video is shown.
            headlinePanel.Show(!detailView.IsShown && !videoPanel.IsShown);
        }

        private void ResetSimulation()
        {
            controlModulePanel.Reset();
            packageMenu.Reset();
            Simulation.Instance.PackageDispenser.Reset();
            Simulation.Instance.Pause(false);
            // Shows the headline for the reset selection, which also refreshes its subline.
            headlinePanel.Show(controlModulePanel.OperatingModeMenu.GetSelectedModeData());
            detailView.Show(false);
        }

        private bool IsSimulationPausedByUser()
        {
            // Counts as a user pause when any package is selected in the dispenser or the package
            // menu's pause is on.
            return Simulation.Instance.PackageDispenser.IsAnyPackageSelected() || packageMenu.IsPauseOn();
        }

        private void SpawnPackage(PackageSize size)
        {
            Simulation.Instance.PackageDispenser.CreatePackage(size);
        }

        /// <summary>
        /// Both overlays are closed either way. The header is always shown, and the headline is
        /// hidden while the video plays.
        /// </summary>
        private void ShowIntro(bool show)
        {
            controlModulePanel.Show(!show);
            mainMenu.Show(!show);
            packageMenu.Show(!show);
            infoPanel.Show(false);
            resetDialog.Show(false);
            detailView.Show(false);

            header.Show(true);
            videoPanel.Show(show);

            if (!show)
            {
              headlinePanel.Show(controlModulePanel.OperatingModeMenu.GetSelectedModeData());
            }
            else
            {
                headlinePanel.Show(false);
            }
        }
    }
}
