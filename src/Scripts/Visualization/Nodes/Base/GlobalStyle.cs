/*
 * Supplies bold, centred label styles for node headers in four colours. All four properties return
 * the same static GUIStyle instance and only change its text colour. A held reference therefore
 * shows whichever colour the most recent getter set, so read the property right before each use.
 */
using UnityEngine;

namespace Visualization
{
    public class GlobalStyle
    {
        /// <summary>
        /// Copies the current GUI skin's label style once, before its first use.
        /// </summary>
        private static readonly GUIStyle NodeHeadStyle = 
            new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontStyle = FontStyle.Bold
            };
        public static GUIStyle WhiteNodeHeadStyle
        {
            get
            {
                NodeHeadStyle.normal.textColor = Color.white;
                return NodeHeadStyle;
            }
        }
        public static GUIStyle RedNodeHeadStyle
        {
            get
            {
                NodeHeadStyle.normal.textColor = new Color(1f , 0.23f, 0.19f);
                return NodeHeadStyle;
            }
        }
        public static GUIStyle YellowNodeHeadStyle
        {
            get
            {
                NodeHeadStyle.normal.textColor = new Color(1f , 0.8f, 0f);
                return NodeHeadStyle;
            }
        }
        public static GUIStyle GreenNodeHeadStyle
        {
            get
            {
                NodeHeadStyle.normal.textColor = new Color(0.2f , 0.78f, 0.35f);
                return NodeHeadStyle;
            }
        }
    }
}
