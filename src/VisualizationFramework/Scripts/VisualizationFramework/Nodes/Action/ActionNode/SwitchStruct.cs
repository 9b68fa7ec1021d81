/*
 * Pairs a boolean test with the IAction to run when it holds.
 */
using System;
using QFramework;

namespace Visualization
{
    /// <summary>
    /// 选择动作的一个分支：条件与对应动作
    /// </summary>
    public struct SwitchStruct
    {
        public Func<bool> Condition;
        public IAction Action;
    }
}
