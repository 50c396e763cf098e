// Stand-in for the Unity engine's UI: widgets that hold their state and answer pointer events
// the way Unity's do (Button clicks, Toggle flips, InputField focus, Slider and Scrollbar values).
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color graphicColor = Color.white;
        public virtual Color color { get => graphicColor; set => graphicColor = value; }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string content = "";
        public virtual string text { get => content; set => content = value ?? ""; }
        public FontStyle fontStyle { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        static Selectable selected;
        internal bool IsSelected => selected == this;
        public virtual void Select()
        {
            selected = this;
            EventSystem.current?.SetSelectedGameObject(gameObject);
        }
        protected bool Usable => enabled && gameObject.activeInHierarchy;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// This stub ignores eventData and checks no interactable flag, so any pointer button fires
        /// onClick. Unity's Button fires only for the left button and only while it is
        /// interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (Usable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(on); }
        }
        /// <summary>
        /// As with Button, this stub checks neither the pressed button nor interactability, while
        /// Unity's Toggle flips only on a left click while interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (Usable) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current, max = 1;
        public Direction direction { get; set; }
        /// <summary>
        /// Setting minValue here leaves the current value unclamped; Unity's Slider clamps its
        /// value again when minValue changes.
        /// </summary>
        public float minValue { get; set; }
        public bool wholeNumbers { get; set; }
        public virtual float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? (float)System.Math.Round(value) : value, minValue, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
        public float maxValue { get => max; set { max = value; if (current > max) this.value = max; } }
        public float normalizedValue
        {
            get => max == minValue ? 0 : (current - minValue) / (max - minValue);
            set => this.value = minValue + (max - minValue) * value;
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        public Direction direction { get; set; }
        float current;
        public float value
        {
            get => current;
            set { float v = Mathf.Clamp01(value); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        string content = "";
        public Text textComponent;
        public string text
        {
            get => content;
            set { content = value ?? ""; if (textComponent != null) textComponent.text = content; }
        }
        public bool isFocused => IsSelected;
        public void OnPointerClick(PointerEventData eventData) { if (Usable) Select(); }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        Vector2 position;
        public Vector2 normalizedPosition
        {
            get => position;
            set => position = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing { get; set; } }
    /// <summary>Stacks its active children top-down, each as tall as its LayoutElement asks (else its rect).</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>
        /// Every LateUpdate this stub sets only each child's position, with x at 0. Unity's layout
        /// group works in layout rebuilds and also applies padding, child alignment and child
        /// sizes.
        /// </summary>
        void LateUpdate()
        {
            float y = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (!(transform.GetChild(i) is RectTransform child) || !child.gameObject.activeSelf) continue;
                var element = child.GetComponent<LayoutElement>();
                float h = element != null && element.preferredHeight >= 0 ? element.preferredHeight : child.sizeDelta.y;
                child.anchoredPosition = new Vector2(0, -y - h / 2);
                y += h + spacing;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual float preferredHeight { get; set; } = -1;
    }
}
