// Stand-in for TextMeshPro (TMPro): TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_InputField.
// Nothing is rendered; text components hold their text, and one input field at a time has the focus.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    /// <summary>Text in world space.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Text on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        private static TMP_InputField s_Focused;
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        /// <summary>True for the field selected last while it stays active, enabled and not destroyed.</summary>
        public bool isFocused => ReferenceEquals(s_Focused, this) && isActiveAndEnabled;

        /// <summary>This field gets the focus; the one that had it loses it.</summary>
        public void Select()
        {
            if (!isActiveAndEnabled) return;
            s_Focused = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(s_Focused, this)) s_Focused = null;
        }
    }
}
