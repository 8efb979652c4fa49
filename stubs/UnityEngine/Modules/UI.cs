// Stand-in for Unity's uGUI (UI, Events, EventSystems) and Canvas: values kept, events call their listeners, nothing drawn; Host.Click clicks a Button.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
    }

    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in m_Calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        Sprite m_Override;

        public Sprite sprite;
        public Sprite overrideSprite { get { return m_Override != null ? m_Override : sprite; } set { m_Override = value; } }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        Graphic m_Target;

        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        /// <summary>
        /// When nothing is assigned, this stub looks up a Graphic on the same object, whereas Unity
        /// returns the assigned field and fills it from GetComponent only in Reset.
        /// </summary>
        public Graphic targetGraphic { get { return m_Target != null ? m_Target : m_Target = GetComponent<Graphic>(); } set { m_Target = value; } }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        /// <summary>
        /// Here only the interactable field counts, while Unity also requires every parent
        /// CanvasGroup to allow interaction.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_Value;

        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}
