// A stand-in for the game engine's UI, text and scene-management parts: state only, nothing drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1f;
        public RectTransform rectTransform => (RectTransform)transform;

        // There is no layout here: the rect keeps its size.
        public void SetNativeSize() { }
    }

    public class Slider : Behaviour
    {
        float min, max = 1f, current;

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value
        {
            get => current;
            set => current = value < min ? min : value > max ? max : value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is imported by the scripts.
    public static class SceneManager { }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36f;
        public void SetText(string value) => text = value;
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class TextMeshPro : TMP_Text { }
}
