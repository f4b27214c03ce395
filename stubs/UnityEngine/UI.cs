// Stand-in for the Unity engine: the uGUI controls; they keep their values and raise their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is drawn and no pointer or keyboard input reaches these controls; only code that
    /// sets their values raises their events.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        // Setting fires onValueChanged only on a change; switching on turns the group's others off.
        // As in Unity, the last toggle on in a group without allowSwitchOff stays on and fires true again.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // The group takes part whether or not the group or this toggle is active and
                // enabled, whereas Unity's Toggle consults its group only when both are.
                if (m_Group != null && (m_IsOn || (!m_Group.allowSwitchOff && !m_Group.toggles.Exists(t => t != null && t.m_IsOn))))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (value == null) return;
                if (!value.toggles.Contains(this)) value.toggles.Add(this);
                if (m_IsOn) value.NotifyToggleOn(this);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var t in toggles.ToArray())
                if (t != on && t != null) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_Min, m_Max = 1f, m_Value;

        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_Min, m_Max);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float m_Value, m_Size = 0.2f;

        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>
        /// This is never raised here, whereas Unity raises it when the user finishes editing.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
