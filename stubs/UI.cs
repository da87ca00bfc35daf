// Plain stand-in for the Unity engine's UI: the controls hold their values, and the host reads the
// texts and images from them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Selectable : MonoBehaviour
    {
        public void Select() { }
        public virtual void OnSelect(BaseEventData eventData) { }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public int value;
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}

namespace UnityEngine.Events
{
    // The game names this namespace but calls nothing in it; a namespace needs a type to exist.
    internal static class NamespaceAnchor { }
}
