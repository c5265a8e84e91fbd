/*
 * Asset holding a zone speed and a sleep countdown duration, with defaults of 0.3 and 2.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    [CreateAssetMenu(menuName="G20/ZoneSettings")]
    public class ZoneSettings : ScriptableObject
    {
        public float speed = 0.3f;
        public float sleepCountdownDuration = 2;
    }
}
