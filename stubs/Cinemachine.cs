// Stand-in for Cinemachine: virtual cameras with priorities and the brain's blend time; no
// blending is rendered.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform m_Follow;
        public Transform m_LookAt;
        public int m_Priority = 10;
        public int Priority { get => m_Priority; set => m_Priority = value; }
    }

    public class CinemachineBlendDefinition
    {
        public float m_Time = 2;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition();
    }

    public struct AxisState
    {
        public float Value;
        public float m_InputAxisValue;
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        public AxisState m_XAxis, m_YAxis;
    }
}
