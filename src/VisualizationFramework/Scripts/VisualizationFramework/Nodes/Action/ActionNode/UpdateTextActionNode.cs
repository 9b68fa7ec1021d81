/*
 * Text update action node: when it runs, it finds an object by full path and writes textContent
 * into the object's legacy UI Text or, failing that, its TextMeshPro text. Unlike the tween nodes,
 * it repeats the lookup on every run.
 */
using QFramework;
using QFrameworkExtension;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("动作/更新文本")]
    public class UpdateTextActionNode : BaseActionNode
    {
        private GameObject _uiObject;
        private Text _text;
        private TMP_Text _textMeshPro;
        public override string NodeName => "更新文本";
        public string gameObjectPath;

        [TextArea(5, 10)]
        public string textContent;

        private void GetObjectPath()
        {
            gameObjectPath = GlobalKit.GetCurrentGameObjectPath(gameObjectPath);
        }

        protected override IAction GetAction()
        {
            return ActionKit.Callback(() =>
            {
                _uiObject = GameObjectFinder.FindObjectByFullPath(gameObjectPath, true);
                // A missing object is ignored silently. Only a found object without either text
                // component logs an error.
                if (_uiObject == null)
                {
                    return;
                }

                _text = _uiObject.GetComponent<Text>();
                _textMeshPro = _uiObject.GetComponent<TMP_Text>();
                // Text is checked first, so an object carrying both components only has its Text
                // updated.
                if (_text != null)
                {
                    _text.text = textContent;
                    return;
                }

                if (_textMeshPro != null)
                {
                    _textMeshPro.text = textContent;
                    return;
                }

                Debug.LogError(gameObjectPath + "Text或TMP组件没有找到，请检查路径是否正确！");
            });
        }
    }
}
