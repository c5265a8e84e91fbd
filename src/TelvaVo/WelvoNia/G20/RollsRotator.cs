/*
 * Spins the roller transforms under this object while the simulation is playing, at a rate tied to
 * the shared zone speed.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class RollsRotator : MonoBehaviour
    {
        [SerializeField]private float speedFactor = 10f;

        private Transform[] rolls;
        private Vector3 rotationAxis = Vector3.up;

        // Use this for initialization
        void Start()
        {
            var allChildren = GetComponentsInChildren<Transform>();
            // GetComponentsInChildren returns this object's own transform first, so it is left
            // out; all deeper descendants are kept.
            rolls = new Transform[allChildren.Length - 1];
            for (var i = 1; i < allChildren.Length; i++)
            {
                rolls[i - 1] = allChildren[i];
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Simulation.Instance.PlaybackState == PlaybackState.Playing)
            {
                foreach (var roll in rolls)
                {
                    // Example: Zone.Speed 1 and speedFactor 10 give 10 degrees per second around
                    // each roll's local up axis.
                    roll.Rotate(rotationAxis, Time.deltaTime * Zone.Speed * speedFactor);
                }
            }
        }
    }
}
