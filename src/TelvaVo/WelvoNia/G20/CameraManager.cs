/*
 * Switches which orbit camera is live and which one receives touch input. The detail camera's
 * priority is raised to 2 to take over and dropped to 0 to hand back, while the default camera's
 * priority is left as set. The touch manager is retargeted to match.
 */
using Cinemachine.Addon;
using Cinemachine.Addon.Demo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelvaVo.WelvoNia.G20
{
    public class CameraManager : MonoBehaviour
    {
        [SerializeField] private TouchManager touchManager;
        [SerializeField] private OrbitCinemachine defaultOrbit;
        [SerializeField] private OrbitCinemachine detailViewOrbit;

        private Cinemachine.CinemachineBrain brain;

        private void Start()
        {
            SwitchToDefaultOrbit();
			brain = UnityEngine.Camera.main.GetComponent<Cinemachine.CinemachineBrain>();
        }

        public void SwitchToDefaultOrbit()
        {
            detailViewOrbit.Priority = 0;
            touchManager.orbitCinemachine = defaultOrbit;
        }

        public void SwitchToDetailViewOrbit()
        {
            detailViewOrbit.Priority = 2;
            touchManager.orbitCinemachine = detailViewOrbit;
        }

        /// <summary>
        /// Reads the brain fetched in Start, so it works only after Start has run.
        /// </summary>
        public float GetBlendDuration(){
            return brain.m_DefaultBlend.m_Time;
        }
    }
}
