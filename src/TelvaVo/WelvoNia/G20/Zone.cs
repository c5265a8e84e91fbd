using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    /// <summary>
    /// A base class that models the functionality of a ZPA zone with its transport lane regardless of its type.
    /// Supports interzone communication and the handling of packages.
    /// </summary>
    public class Zone : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Neighbors are wired only through SetNeighbors; either may be null at the ends of a belt,
        /// and every use of nextZone outside the event handlers checks for that.
        /// </summary>
        protected Zone previousZone;
        protected Zone nextZone;
        protected LaserSensor sensor;
        protected RollsRotator rollsRotator;

        /// <summary>
        /// Packages add AccelerationDirection * CurrentSpeed * deltaTime each frame, so at speed
        /// 0.3 and 60 frames per second a package moves 0.005 units along x per frame.
        /// </summary>
        private Vector3 accelerationDirection = Vector3.right;
        protected List<Package> activePackages = new List<Package>();
        protected bool acceptsPackages = true;

        /// <summary>
        /// Set while a package sits in the laser sensor and is about to be handed to the next zone;
        /// cleared on sensor exit or release.
        /// </summary>
        protected Package leavingPackage;
        /// <summary>
        /// Space reserved by PrepareForPackageDelivery for a package still owned by the previous
        /// zone; a zone holds at most one such reservation at a time.
        /// </summary>
        protected Package enteringPackage;

        /// <summary>
        /// Marks that this zone holds a package the next zone cannot take yet;
        /// IsReadyToReceivePackage reports false while it is set, so the block spreads backwards
        /// along the belt.
        /// </summary>
        protected bool isTransportBlocked;

        /// <summary>
        /// Kept so a running countdown can be stopped or replaced; only one sleep countdown runs
        /// per zone at a time.
        /// </summary>
        protected IEnumerator delayedSleepCoroutine;

        #endregion

        #region Events

        /// <summary>
        /// Is raised when the Zone starts transporting its packages.
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Is raised when the Zone changes whether it's accepting new packages or not.
        /// </summary>
        public event EventHandler PackageAcceptanceChanged;

        /// <summary>
        /// Is raised when a large package enters the Zone's laser sensor.
        /// </summary>
        public event EventHandler LargePackageDetected;

        /// <summary>
        /// Is raised when the Zone has transferred one of its packages to the next Zone.
        /// The event itself contains the package.
        /// </summary>
        public event EventHandler<PackageEventArgs> PackageDelivered;

        #endregion

        #region Properties

        /// <summary>
        /// The distance that is travelled every second.
        /// </summary>
        public static float Speed { get; set; } = 1f;

        /// <summary>
        /// The duration after which if no package has entered the zone or if all packages are gone
        /// the zone stops its transportation lane.
        /// </summary>
        public static float SleepCountdownDuration { get; set; }

        /// <summary>
        /// Determines whether the packages are accepted as they enter or exit the laser sensor.
        /// All zones expect the Long Zone follow the same rule for handling packages.
        /// It was only the standard and enhanced ZPA that differed in this matter. For any of the new
        /// zones AcceptOnSensorExit is the package handling.
        /// </summary>
        public static PackageHandling PackageHandling { protected get; set; }

        /// <summary>
        /// The current transportation speed relative to Unity's unit system.
        /// </summary>
        public float CurrentSpeed { get; protected set; }

        /// <summary>
        /// The direction in which the transportation is accelerating.
        /// </summary>
        public Vector3 AccelerationDirection
        {
            get { return accelerationDirection; }
            protected set { accelerationDirection = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subscriptions happen here, so a zone only reacts to its sensor if a LaserSensor exists
        /// among its children; the rollers start switched off so a fresh zone is idle.
        /// </summary>
        private void Start()
        {
            sensor = GetComponentInChildren<LaserSensor>();

            if (sensor)
            {
                sensor.PackageEntered += OnPackageEnteredSensor;
                sensor.PackageExited += OnPackageExitedSensor;
            }

            rollsRotator = GetComponentInChildren<RollsRotator>();

            if (rollsRotator)
            {
                rollsRotator.enabled = false;
            }
        }

        /// <summary>
        /// Starts a counter of a duration of SleepCountdownDuration.
        /// When the counter is finished the Zone will check if it should stop transporting its packages.
        /// </summary>
        protected void StartSleepCountdown()
        {
            // A zone that is already stopped has nothing to put to sleep, so no countdown is
            // started.
            if (CurrentSpeed > 0)
            {
                if (delayedSleepCoroutine != null)
                {
                    StopCoroutine(delayedSleepCoroutine);
                }

                // The previous coroutine is stopped first so that restarting the countdown pushes
                // the deadline back instead of running two countdowns.
                delayedSleepCoroutine = SleepAfterCountdown();
                StartCoroutine(delayedSleepCoroutine);
            }
        }

        /// <summary>
        /// Stops the counter that was started with StartSleepCountdown()
        /// and the Zone will continue transporting its packages.
        /// </summary>
        protected void StopSleepCountdown()
        {
            if (delayedSleepCoroutine != null)
            {
                StopCoroutine(delayedSleepCoroutine);
            }
        }

        /// <summary>
        /// Waits for the duration of SleepCountdownDuration before executing
        /// the stop transporation routine.
        /// </summary>
        /// <returns></returns>
        private IEnumerator SleepAfterCountdown()
        {
            yield return new WaitForSeconds(SleepCountdownDuration);

            // Stops when the zone is empty with no reservation, or when a package is still waiting
            // at the sensor, so the leaving package does not move on without a hand-off.
            if ((activePackages.Count == 0 && enteringPackage == null) || leavingPackage != null)
            {
                StopTransportation();
            }

            delayedSleepCoroutine = null;
        }

        /// <summary>
        /// Handles the START event of its next Zone. Starts transporting its packages.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNextZoneStarted(object sender, EventArgs e)
        {
            // Wakes only if there is something to move and the next zone can take it, which lets a
            // start ripple backwards along the belt.
            if (activePackages.Count > 0 && nextZone.IsReadyToReceivePackage())
            {
                StartTransportation();
            }
        }

        /// <summary>
        /// Handles the large package detection of its next Zone.
        /// Enables package reception.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNextZoneDetectedLargePackage(object sender, EventArgs e)
        {
            // A large package spans two zones; once the next zone sees it, this zone lifts the
            // single-package limit set in HandlePackage.
            if (leavingPackage != null && leavingPackage.Size == PackageSize.Large)
            {
                // The acceptsPackages == false state is set in HandlePackage().
                // See comment there.
                acceptsPackages = true;

                if (!nextZone.IsReadyToReceivePackage())
                {
                    isTransportBlocked = true;
                }

                RaisePackageAcceptanceChanged();
            }
        }

        /// <summary>
        /// Handles the package acceptance change event of its next Zone.
        /// When the next Zone signals that it accepts packages, transports its packages again and
        /// reserved space on the next Zone for the leaving package.
        /// When the next Zone signals that it does not accept packages, stops transportation.
        /// Finally starts the sleep countdown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNextZoneAcceptanceChanged(object sender, EventArgs e)
        {
            if (leavingPackage != null)
            {
                // The sender is the next zone, because this handler is subscribed only on nextZone
                // in SetNeighbors.
                bool nextZoneReadyToReceivePackage = (sender as Zone).IsReadyToReceivePackage();

                if (nextZoneReadyToReceivePackage)
                {
                    // Restarting here also renews the reservation on the next zone; if the zone is
                    // already running, only the pending sleep is cancelled.
                    if (CurrentSpeed <= 0)
                    {
                        StartTransportation();
                        nextZone.PrepareForPackageDelivery(leavingPackage);
                    }
                    else
                    {
                        StopSleepCountdown();
                    }

                    // Accept the next package if the next zone can accept packages and the current package handling
                    // accepts multiple packages at once.
                    if (
                        PackageHandling == PackageHandling.AcceptOnSensorEnter || 
                        this is LongZone || 
                        (leavingPackage.Size == PackageSize.Large && 
                        enteringPackage == leavingPackage && 
                        PackageHandling == PackageHandling.AcceptOnSensorExit))
                    {
                        isTransportBlocked = false;
                        RaisePackageAcceptanceChanged();
                    }
                }
                else
                {
                    // Only a moving zone is stopped; acceptance is closed to the previous zone
                    // under the same mode rules used when the block is lifted above.
                    if (CurrentSpeed > 0)
                    {
                        StopTransportation();

                        if (
                            PackageHandling == PackageHandling.AcceptOnSensorEnter ||
                            this is LongZone ||
                            (leavingPackage.Size == PackageSize.Large && PackageHandling == PackageHandling.AcceptOnSensorExit))
                        {
                            isTransportBlocked = true;
                            RaisePackageAcceptanceChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the package received event from its previous Zone.
        /// Processes the entering package.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The additional event arguments</param>
        protected virtual void OnPackageReceived(object sender, PackageEventArgs e)
        {
            // Only a package this zone has reserved space for is taken over; deliveries of any
            // other package are ignored.
            if (enteringPackage == e.Package)
            {
                enteringPackage = null;
                HandlePackage(e.Package);
            }
        }

        /// <summary>
        /// Handles the SensorEntered event of the Zone's laser sensor.
        /// </summary>
        /// <param name="sender">The sender of the event, this can be any object</param>
        /// <param name="e">Event's additional parameters</param>
        protected virtual void OnPackageEnteredSensor(object sender, PackageEventArgs e)
        {
            // The package reaching the sensor is at the downstream end of the zone, so it becomes
            // the one waiting for hand-off.
            leavingPackage = e.Package;

            if (nextZone != null)
            {
                // Either the next zone takes the reservation and keeps running, or this zone stops
                // and blocks until the next zone signals acceptance.
                if (nextZone.IsReadyToReceivePackage())
                {
                    nextZone.PrepareForPackageDelivery(e.Package);
                    isTransportBlocked = false;
                }
                else
                {
                    StopTransportation();
                    isTransportBlocked = true;
                }
            }

            // Enhanced mode lets a new package in as soon as the current one reaches the sensor,
            // except for large packages, which take more room.
            if (PackageHandling == PackageHandling.AcceptOnSensorEnter &&
                e.Package.Size != PackageSize.Large)
            {
                acceptsPackages = true;
            }

            if (e.Package.Size == PackageSize.Large)
            {
                RaiseLargePackageDetected();
            }

            RaisePackageAcceptanceChanged();
        }

        /// <summary>
        /// Handles the SensorExited event of the Zone's laser sensor.
        /// </summary>
        /// <param name="sender">The sender of the event, this can be any object</param>
        /// <param name="e">Event's additional parameters</param>
        protected virtual void OnPackageExitedSensor(object sender, PackageEventArgs e)
        {
            // Once the package has fully left the sensor it has passed into the next zone, so it
            // is released from this one.
            leavingPackage = null;

            ReleasePackage(e.Package);
        }

        /// <summary>
        /// Handles the Despawning event of a package belonging to this Zone.
        /// </summary>
        /// <param name="sender">The sender of the event, this can be any object</param>
        /// <param name="e">Event's additional parameters</param>
        protected void OnPackageDespawn(object sender, PackageEventArgs e)
        {
            // A despawned package leaves the zone as if delivered, and any reservation it holds on
            // the next zone is dropped so that zone can go back to sleep.
            ReleasePackage(e.Package);

            if (nextZone != null && nextZone.IsWaitingForPackage(e.Package))
            {
                nextZone.CancelPackagePreparation();
            }

            if (PackageHandling == PackageHandling.AcceptOnSensorEnter || this is LongZone)
            {
                // Packages behind the removed one start moving again only when nothing is waiting
                // at the sensor.
                if (IsHandlingPackages() && leavingPackage == null)
                {
                    StartTransportation();

                    if (this is LongZone)
                    {
                        isTransportBlocked = false;
                        RaisePackageAcceptanceChanged();
                    }
                }
            }
        }

        protected virtual void HandlePackage(Package package)
        {
            // The check stops a package that is delivered twice from being added twice.
            if (!activePackages.Contains(package))
            {
                // Every accepted package closes acceptance until the mode-specific sensor event
                // reopens it.
                activePackages.Add(package);

                // Depending on the PackageHandling, acceptance is allowed only once one package passes.
                acceptsPackages = false;

                // For this to work acceptance must not be limit to one package when dealing with large packages.
                if (package.Size != PackageSize.Large)
                {
                    package.Despawning += OnPackageDespawn;
                }
                else if (PackageHandling == PackageHandling.AcceptOnSensorEnter && package.Size != PackageSize.Large)
                {
                    acceptsPackages = true;
                }

                RaisePackageAcceptanceChanged();
            }
        }

        /// <summary>
        /// Frees up this Zone by removing the given package from the active packages pool and by enabling
        /// deligence to prepare for new ones.
        /// </summary>
        /// <param name="package">The package to remove from this Zone</param>
        protected void ReleasePackage(Package package)
        {
            // Large packages may be referenced only as entering or leaving package without being
            // in the active list, so they are released too.
            if (activePackages.Contains(package) ||
                (package.Size == PackageSize.Large && (enteringPackage == package || leavingPackage == package)))
            {
                if (enteringPackage == package)
                {
                    enteringPackage = null;
                }

                if (leavingPackage == package)
                {
                    leavingPackage = null;
                }

                activePackages.Remove(package);
                package.Despawning -= OnPackageDespawn;

                // With the last package gone, the zone reopens, unblocks and starts counting down
                // to sleep.
                if (!IsHandlingPackages())
                {
                    acceptsPackages = true;
                    isTransportBlocked = false;
                    StartSleepCountdown();
                    RaisePackageAcceptanceChanged();
                }

                // When deleting a package via the corresponding button, the despawning event is raised before the package delivered event,
                // resulting in the package being returned twice to the module pool.
                if (!package.IsDespawning())
                {
                    RaisePackageDelivered(package);
                }
            }
        }

        /// <summary>
        /// Starts the transport lane to make packages travel the zone.
        /// </summary>
        protected void StartTransportation()
        {
            // Any pending sleep is cancelled so the restart is not undone by an older countdown.
            StopSleepCountdown();

            CurrentSpeed = Speed;

            if (rollsRotator)
            {
                rollsRotator.enabled = true;
            }

            // Neighbors behind this zone listen for this event to start themselves.
            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }
        }

        protected void StopTransportation()
        {
            CurrentSpeed = 0;

            if (rollsRotator)
            {
                rollsRotator.enabled = false;
            }
        }

        /// <summary>
        /// Raises the PackageAcceptanceChanged event.
        /// </summary>
        protected void RaisePackageAcceptanceChanged()
        {
            if (PackageAcceptanceChanged != null)
            {
                PackageAcceptanceChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the LargePackageDetected event.
        /// </summary>
        protected void RaiseLargePackageDetected()
        {
            if (LargePackageDetected != null)
            {
                LargePackageDetected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the PackageDelivered event.
        /// </summary>
        /// <param name="package">The package that is delivered</param>
        protected void RaisePackageDelivered(Package package)
        {
            if (PackageDelivered != null)
            {
                PackageDelivered(this, new PackageEventArgs(package));
            }
        }

        /// <summary>
        /// Reserves space on this zone for one package to avoid collision.
        /// </summary>
        /// <param name="package">The package to reserve the space for</param>
        public void PrepareForPackageDelivery(Package package)
        {
            // Reserving space starts the lane so that the zone moves the incoming package in.
            enteringPackage = package;

            // Large packages are subscribed here already, since they may despawn before
            // HandlePackage runs for them.
            if (package.Size == PackageSize.Large)
            {
                package.Despawning += OnPackageDespawn;
            }

            StartTransportation();
        }

        /// <summary>
        /// Cancels reservation of space for a package.
        /// </summary>
        public void CancelPackagePreparation()
        {
            // Expects a current reservation; calling this with no entering package throws a
            // NullReferenceException.
            if (enteringPackage.Size == PackageSize.Large)
            {
                enteringPackage.Despawning -= OnPackageDespawn;
            }

            enteringPackage = null;

            if (activePackages.Count == 0)
            {
                StartSleepCountdown();
            }
        }

        /// <summary>
        /// Determines if space was reserved for the given package.
        /// </summary>
        /// <param name="package">The package that might have reserved space in this zone</param>
        /// <returns>True if space was reserved, false if otherwise</returns>
        public bool IsWaitingForPackage(Package package)
        {
            return enteringPackage == package;
        }

        /// <summary>
        /// Sets the previous and next Zone of this Zone and registers events.
        /// </summary>
        /// <param name="previousZone">The previous Zone, can be null</param>
        /// <param name="nextZone">The next Zone, can be null</param>
        public void SetNeighbors(Zone previousZone, Zone nextZone)
        {
            this.previousZone = previousZone;

            if (previousZone)
            {
                // Events go both ways: deliveries come from the previous zone, and start,
                // acceptance and large-package signals come from the next zone.
                previousZone.PackageDelivered += OnPackageReceived;
            }

            this.nextZone = nextZone;

            if (nextZone)
            {
                nextZone.PackageAcceptanceChanged += OnNextZoneAcceptanceChanged;
                nextZone.Started += OnNextZoneStarted;
                nextZone.LargePackageDetected += OnNextZoneDetectedLargePackage;
            }
        }

        /// <summary>
        /// Stops the transportation of this zone.
        /// </summary>
        public void Reset()
        {
            StopTransportation();
        }

        /// <summary>
        /// Tells if this zone still has packages to transport.
        /// </summary>
        /// <returns></returns>
        public bool IsHandlingPackages()
        {
            return activePackages.Count > 0;
        }

        /// <summary>
        /// Open only when acceptance is allowed and no package is held back at the sensor.
        /// </summary>
        public virtual bool IsReadyToReceivePackage()
        {
            return acceptsPackages && !isTransportBlocked;
        }

        #endregion
    }
}
