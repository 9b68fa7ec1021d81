/*
 * Keyboard condition node that tests one key with Unity's legacy Input API.
 */
using System;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization
{
    [CreateNodeMenu("条件/按键判断")]
    public class KeyCodeConditionNode : BaseConditionNode
    {
        public PressType pressType;
        public KeyCode keyCode;

        public override string NodeName => "按键判断";
        protected override bool OnCondition()
        {
            // Click and Up are true only on the frame the key goes down or up. Pressing is true on
            // every frame while the key is held.
            return pressType switch
            {
                PressType.Click => Input.GetKeyDown(keyCode),
                PressType.Pressing => Input.GetKey(keyCode),
                PressType.Up => Input.GetKeyUp(keyCode),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
