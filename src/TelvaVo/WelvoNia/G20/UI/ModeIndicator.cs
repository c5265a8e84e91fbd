/*
 * Rotates the indicator to id times the serialized angle; for example, id 3 with angle (0,0,-30)
 * gives (0,0,-90).
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20.UI {
    public class ModeIndicator : MonoBehaviour
    {
        [SerializeField]
        private RectTransform indicator;
        [SerializeField]
        private Vector3 angle;

        public void SetRotation(int id)
        {
            indicator.eulerAngles = id * angle;
        }
    }
}
