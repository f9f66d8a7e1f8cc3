// Stand-in for the engine's UI: the widgets hold their values so the scripts and the tests can read
// them back; the event system answers whether the pointer is over the UI as the host set it.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
    }

    public class Button : Selectable
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        public bool IsPointerOverGameObject()
        {
            return Host.pointer_over_ui;
        }

        public bool IsPointerOverGameObject(int pointer_id)
        {
            return Host.pointer_over_ui;
        }
    }
}
