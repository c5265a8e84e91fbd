using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelvaVo.WelvoNia.G20
{
    /// <summary>
    /// This class is responsible for the simulation of the G20 model.
    /// It switches the operating mode and with it the package handling and the active conveyor belt,
    /// and pauses or resumes the simulation.
    /// </summary>
    public class Simulation : SingletonBehaviour<Simulation>
    {
        #region Fields

        [SerializeField] private ConveyorBelt singleZonesConveyorBelt;
        [SerializeField] private ConveyorBelt longZoneConveyorBelt;
        private ConveyorBelt currentConveyorBelt;

        [SerializeField] private PackageDispenser packageDispenser;

        private OperatingMode operatingMode = OperatingMode.StandardZpa;
        private PlaybackState playbackState;

        [SerializeField] private OperatingMode initialMode;

        #endregion

        #region Events

        /// <summary>
        /// Is raised when the start zone of the current conveyor belt changes whether it accepts packages.
        /// </summary>
        public event EventHandler PackageReceptionChanged;

        #endregion

        #region Properties

        public ConveyorBelt CurrentConveyorBelt
        {
            get { return currentConveyorBelt; }
            private set { currentConveyorBelt = value; }
        }

        public PackageDispenser PackageDispenser
        {
            get { return packageDispenser; }
            private set { packageDispenser = value; }
        }

        public PlaybackState PlaybackState
        {
            get { return playbackState; }
            private set { playbackState = value; }
        }

        /// <summary>
        /// The initial mode that this simulation will be started with.
        /// </summary>
        public OperatingMode InitialMode
        {
            get { return initialMode; }
        }

        /// <summary>
        /// The mode in which the commissiong simulation was started.
        /// One of the three possible ZPA modes.
        /// </summary>
        public OperatingMode OperatingMode
        {
            get { return operatingMode; }
            // Setting the mode resets the current belt, sets the static PackageHandling used by
            // all zones and switches the active belt.
            set
            {
                operatingMode = value;

                // If a conveyorbelt is already assigned it needs to be reset since
                // the values its zones are initialized from might have changed.
                if (currentConveyorBelt)
                {
                    currentConveyorBelt.Reset();
                }

                switch (operatingMode)
                {
                    case OperatingMode.StandardZpa:
                        // Standard and long-zone modes accept on sensor exit; enhanced mode
                        // accepts on sensor enter.
                        Zone.PackageHandling = PackageHandling.AcceptOnSensorExit;
                        SetCurrentConveyorBelt(singleZonesConveyorBelt);
                        break;

                    case OperatingMode.EnhancedZpa:
                        Zone.PackageHandling = PackageHandling.AcceptOnSensorEnter;
                        SetCurrentConveyorBelt(singleZonesConveyorBelt);
                        break;

                    case OperatingMode.LongZone:
                        Zone.PackageHandling = PackageHandling.AcceptOnSensorExit;
                        SetCurrentConveyorBelt(longZoneConveyorBelt);
                        break;
                }
            }
        }

        #endregion

        #region Methods

        private void Awake()
        {
            // A mode left unset in the inspector falls back to standard mode, so the run begins
            // with a belt.
            if (initialMode == OperatingMode.Unavailable)
                initialMode = OperatingMode.StandardZpa;
        }

        private void Start()
        {
            // Make sure both conveyor belts are turned off.
            if (singleZonesConveyorBelt)
            {
                singleZonesConveyorBelt.gameObject.SetActive(false);
            }

            if (longZoneConveyorBelt)
            {
                longZoneConveyorBelt.gameObject.SetActive(false);
            }

            // Both belts are deactivated first so that the setter activates exactly one of them.
            OperatingMode = initialMode;

            if (!packageDispenser)
            {
                packageDispenser = FindObjectOfType<PackageDispenser>();
            }

            if (packageDispenser)
            {
                packageDispenser.PackageSelectionChanged += OnPackageSelectionChanged;
            }
        }

        /// <summary>
        /// Pauses the simulation if true is given and resumes it if false is given.
        /// </summary>
        /// <param name="pause">True to pause the simulation, false to resume it</param>
        public void Pause(bool pause)
        {
            // Deselection fires OnPackageSelectionChanged, which sets the playback state; the
            // branch below then sets the final state.
            if (packageDispenser.IsAnyPackageSelected())
            {
                packageDispenser.DeselectPackages();
            }

            if (pause)
            {
                PlaybackState = PlaybackState.Paused;
                // Turning the raycaster off stops clicks from selecting packages while paused.
                Camera.main.GetComponent<PhysicsRaycaster>().enabled = false;
            }
            else
            {
                PlaybackState = PlaybackState.Playing;
                Camera.main.GetComponent<PhysicsRaycaster>().enabled = true;
            }
        }

        private void SetCurrentConveyorBelt(ConveyorBelt conveyorBelt)
        {
            // Selecting the belt that is already active does nothing, which prevents a second
            // subscription to its event.
            if (conveyorBelt != null && currentConveyorBelt != conveyorBelt)
            {
                if (currentConveyorBelt != null)
                {
                    currentConveyorBelt.StartZoneAcceptanceChanged -= OnStartZoneAcceptanceChanged;
                    currentConveyorBelt.gameObject.SetActive(false);
                }

                currentConveyorBelt = conveyorBelt;
                currentConveyorBelt.gameObject.SetActive(true);
                currentConveyorBelt.StartZoneAcceptanceChanged += OnStartZoneAcceptanceChanged;
            }
        }

        /// <summary>
        /// Handles the PackageSelectionChanged event.
        /// Pauses or resumes the simulation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPackageSelectionChanged(object sender, EventArgs e)
        {
            // Any selection pauses the run and clearing it resumes play.
            if (packageDispenser.IsAnyPackageSelected())
            {
                PlaybackState = PlaybackState.Paused;
            }
            else
            {
                PlaybackState = PlaybackState.Playing;
            }
        }

        /// <summary>
        /// Handles the StartZoneAcceptanceChanged event of  the current Conveyor belt.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The additional event arguments</param>
        private void OnStartZoneAcceptanceChanged(object sender, EventArgs e)
        {
            RaisePackageReceptionChanged();
        }

        private void RaisePackageReceptionChanged()
        {
            if (PackageReceptionChanged != null)
            {
                PackageReceptionChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }    
}
