// Stands in for UnityEngine.UI.Selectable, Button, Toggle, Slider, InputField and ScrollRect (uGUI):
// nothing is drawn or read from input; their values and events are kept and fire as in Unity.
// A click is OnPointerClick(new PointerEventData(EventSystem.current)).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A button made from nothing gets the shape of Unity's default button, as a prefab's would have:
        // an Image beside it and a child "Text" label (the scripts read both).
        protected virtual void Awake()
        {
            if (GetComponent<Image>() == null)
                gameObject.AddComponent<Image>();
            if (GetComponentInChildren<Text>(true) == null)
            {
                GameObject label = new GameObject("Text");
                label.transform.SetParent(transform, false);
                label.AddComponent<Text>();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        // onValueChanged fires only when the value changes.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        float m_Value;

        // Kept within the default range 0..1, as Unity clamps it to minValue..maxValue.
        public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = string.Empty;
        int m_CharacterLimit;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }

        // As Unity's single-line field: null becomes empty, line breaks and tabs are dropped, the text is
        // cut at characterLimit, and onValueChanged fires when it changes.
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                string s = (value ?? string.Empty).Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                if (m_CharacterLimit > 0 && s.Length > m_CharacterLimit)
                    s = s.Substring(0, m_CharacterLimit);
                m_Text = s;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        RectTransform m_Content;
        float m_VerticalNormalizedPosition = 1f;

        // The scrolled child ("Viewport/Content" in Unity's default scroll view), made when first asked for.
        public RectTransform content
        {
            get
            {
                if (m_Content == null)
                {
                    Transform t = transform.Find("Viewport/Content");
                    if (t == null)
                    {
                        GameObject viewport = new GameObject("Viewport", typeof(RectTransform));
                        viewport.transform.SetParent(transform, false);
                        GameObject content = new GameObject("Content", typeof(RectTransform));
                        content.transform.SetParent(viewport.transform, false);
                        t = content.transform;
                    }
                    m_Content = t as RectTransform;
                }
                return m_Content;
            }
            set { m_Content = value; }
        }

        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = value; } }
    }
}
