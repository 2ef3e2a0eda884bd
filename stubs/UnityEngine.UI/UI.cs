// Stand-in for Unity UI (UnityEngine.UI): the widgets the game binds, holding their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        // As in Unity (RequireComponent), a graphic's object gets a RectTransform.
        public Graphic()
        {
            if (gameObject != null && !(transform is RectTransform))
            {
                gameObject.AddComponent<RectTransform>();
            }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Marks the graphic for a redraw; there is no renderer here.
        public virtual void SetAllDirty()
        {
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public FontStyle fontStyle = FontStyle.Normal;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        Sprite _overrideSprite;

        // Reads back the sprite shown: the override when set, else the image's own sprite.
        public Sprite overrideSprite
        {
            get { return _overrideSprite != null ? _overrideSprite : sprite; }
            set { _overrideSprite = value; }
        }
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool _isOn;

        // Like Unity, a change of value is announced to the listeners.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition;
        public float horizontalNormalizedPosition;
    }
}
