// Stand-in for Unity's UI: events, selectables, texts, canvas groups and the event system.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg) { foreach (var l in listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        protected virtual void Start() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public ToggleGroup group { get => m_Group; set => m_Group = value; }

        /// <summary>A change calls onValueChanged; turning one on turns the others of its group off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group)
                    foreach (var other in Object.live.OfType<Toggle>().Where(t => t != this && t.m_Group == m_Group && t.m_IsOn).ToList())
                        other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;
    }

    public class ToggleGroup : MonoBehaviour
    {
        public void SetAllTogglesOff()
        {
            foreach (var t in Object.live.OfType<Toggle>().Where(t => t.group == this && !t.destroyed).ToList()) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float value
        {
            get => m_Value;
            // The range is fixed at 0 to 1 here. Unity's Slider clamps to its minValue and
            // maxValue, which default to 0 and 1, and rounds when wholeNumbers is set.
            set { var v = Mathf.Clamp(value, 0, 1); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    public class CanvasGroup : MonoBehaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>No layout engine: sizes are the scene's.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerPress;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Clicks reach 3D objects only while this raycaster on the main camera is enabled.</summary>
    public class PhysicsRaycaster : MonoBehaviour { }

    public class EventSystem : MonoBehaviour
    {
        internal bool pointerOverUI;
        /// <summary>
        /// Unity returns the event system registered as current, whereas this stub searches for any
        /// EventSystem on every call.
        /// </summary>
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();
        public GameObject currentSelectedGameObject { get; internal set; }
        public bool IsPointerOverGameObject() => pointerOverUI;
        /// <summary>
        /// The pointerId is ignored: every pointer reads the one pointerOverUI flag, whereas Unity
        /// asks its input module about that particular pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
    }
}
