// Stand-in for Unity's uGUI (UnityEngine.UI) and the Canvas/CanvasGroup components: state only, nothing is
// drawn. Button and Selectable answer the pointer events that the host delivers (HostInput.cs).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };

        /// <summary>
        /// Returns only the interactable field. Unity's Selectable also turns false when a parent
        /// CanvasGroup has interactable off, so in this stub a CanvasGroup never stops a Button's
        /// click.
        /// </summary>
        public virtual bool IsInteractable() => interactable;

        /// <summary>
        /// The four pointer handlers do nothing here. Unity's Selectable tracks hover, press and
        /// selection on them and plays the colour-tint transition, so transition and navigation are
        /// kept but never acted on.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners are added at run time and are not copied by Instantiate, as in Unity.
        [NonSerialized] private ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick
        {
            get => m_OnClick ??= new ButtonClickedEvent();
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
                return;

            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [NonSerialized] private SliderEvent m_OnValueChanged;

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged ??= new SliderEvent();
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value); }
        }

        /// <summary>Kept between minValue and maxValue; a change fires onValueChanged with the new value.</summary>
        public float value
        {
            get => m_Value;
            set => Set(value);
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (newValue == m_Value)
                return;

            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }
    }
}
