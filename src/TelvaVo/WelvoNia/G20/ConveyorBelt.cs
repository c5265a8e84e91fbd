/*
 * Builds a conveyor out of the Zone components beneath it and offers a small set of controls.
 * Start copies the shared speed and sleep settings into Zone's static fields, then links the zones
 * in hierarchy order into a chain and keeps the start and end zones. Acceptance changes in the
 * start zone are re-raised as StartZoneAcceptanceChanged, and the end zone decides whether
 * packages are released.
 */
using System;
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class ConveyorBelt : MonoBehaviour
    {
        [SerializeField] private Animator panelAnimator;
        [SerializeField] private ZoneSettings zoneSettings;
        

        public event EventHandler StartZoneAcceptanceChanged;

        private StartZone startZone;
        private EndZone endZone;

        private Zone[] zones;

        // Use this for initialization
        private void Start()
        {
            Zone.Speed = zoneSettings.speed;
            Zone.SleepCountdownDuration = zoneSettings.sleepCountdownDuration;
            InitializeZones();
        }

        private void OnStartZoneAcceptanceChanged(object sender, EventArgs e)
        {
            RaiseStartZoneAcceptanceChanged();
        }

        private void InitializeZones()
        {
            zones = GetComponentsInChildren<Zone>();

            for (var i = 0; i < zones.Length; i++)
            {
                // Example: zones Start, Long and End get the neighbours (null, Long), (Start, End)
                // and (Long, null).
                var previousZone = i > 0 ? zones[i - 1] : null;
                var nextZone = i < zones.Length - 1 ? zones[i + 1] : null;
                zones[i].SetNeighbors(previousZone, nextZone);

                if (zones[i] is StartZone)
                {
                    startZone = zones[i] as StartZone;
                }
                else if (zones[i] is EndZone)
                {
                    endZone = zones[i] as EndZone;
                }
            }

            // A StartZone child is required here; raising the event right away gives listeners the
            // initial state.
            startZone.PackageAcceptanceChanged += OnStartZoneAcceptanceChanged;
            RaiseStartZoneAcceptanceChanged();
        }

        private void RaiseStartZoneAcceptanceChanged()
        {
            if (StartZoneAcceptanceChanged != null)
            {
                StartZoneAcceptanceChanged(this, EventArgs.Empty);
            }
        }

        public void ShowPanel(bool show)
        {
            if(panelAnimator){
                panelAnimator.SetBool("show", show);
            }
        }
        
        public void EnablePackageRelease(bool enable)
        {
            endZone.ReleasePackages = enable;
        }

        public bool CanReceiveNewPackage()
        {
            // False until Start has found a start zone.
            return startZone && startZone.IsReadyToReceivePackage();
        }

        public void Reset()
        {
            if (zones != null)
            {
                foreach (var zone in zones)
                {
                    zone.Reset();
                }
            }
        }
    }
}
