// Stand-in for Unity's UnityEngine.UI (uGUI): Graphic, MaskableGraphic, Text, Image, LayoutRebuilder.
// Nothing is drawn or laid out; the components hold what scripts set and read.
namespace UnityEngine.UI
{
    /// <summary>UI graphics live on a RectTransform, which adding one brings along.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>The stand-in has no layout pass, so there is nothing to rebuild: this does nothing.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
