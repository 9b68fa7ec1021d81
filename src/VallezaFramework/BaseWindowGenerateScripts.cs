using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 窗口绑定脚本生成器的标记组件（生成在编辑器中完成，运行时无行为）
    /// </summary>
    public class BaseWindowGenerateScripts : MonoBehaviour
    {
    }
}
