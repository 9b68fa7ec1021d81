/*
 * Keeps a singleton registry of named FSM<string> machines and starts them on the per-frame
 * update. Machines are added directly or from a VisualizationGraph. RegisterFromVisualizationGraph
 * has to run before the start methods: it adds each state machine node's state to the machine
 * named by its FsmName and lets event nodes register themselves. The start methods hook a
 * per-frame callback whose lifetime is tied to the current scene or to a given object. Lookups
 * that miss log an error and return null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using XNode;

namespace Visualization
{
    /// <summary>
    /// 可视化管理器
    /// </summary>
    public class VisualizationManager : Singleton<VisualizationManager>
    {
        /// <summary>
        /// Lazy defers creating the dictionary until the first access to Value.
        /// </summary>
        private readonly Lazy<Dictionary<string, FSM<string>>> _fsmDic = new Lazy<Dictionary<string, FSM<string>>>();
        /// <summary>
        /// The private constructor stops other code from creating instances with new.
        /// </summary>
        private VisualizationManager()
        {
        }
        /// <summary>
        /// 关联状态机和状态
        /// </summary>
        public void AddFsm(string fsmName, FSM<string> fsm)
        {
            // A duplicate name logs an error and keeps the machine already stored.
            if (!_fsmDic.Value.ContainsKey(fsmName))
            {
                _fsmDic.Value.Add(fsmName, fsm);
            }
            else
            {
                $"Fsm{fsmName}已存在".LogError();
            }
        }
        /// <summary>
        /// 通过状态机名称获取或添加状态机
        /// </summary>
        public FSM<string> GetOrAddFsm(string fsmName)
        {
            // Unlike GetFsm, a missing name creates and stores an empty machine, so graph
            // registration can add states in any node order.
            if (_fsmDic.Value.TryGetValue(fsmName, out var fsm))
            {
                return fsm;
            }
            var newFsm = new FSM<string>();
            _fsmDic.Value.Add(fsmName, newFsm);
            return newFsm;
        }
        /// <summary>
        /// 通过状态机名称获取状态机
        /// </summary>
        public FSM<string> GetFsm(string fsmName)
        {
            if (_fsmDic.Value.TryGetValue(fsmName, out var fsm))
            {
                return fsm;
            }
            
            $"找不到Fsm{fsmName}".LogError();
            return null;
        }
        /// <summary>
        /// 通过状态机名称和状态名称获取状态
        /// </summary>
        public IState GetState(string fsmName, string stateName)
        {
            // Separate errors distinguish a missing machine from a missing state; both cases
            // return null.
            if (_fsmDic.Value.TryGetValue(fsmName, out var fsm))
            {
                if (fsm.GetState(stateName) != null)
                {
                    return fsm.GetState(stateName);
                }
                $"找不到状态机{fsmName}中的状态{stateName}".LogError();
                return null;
            }
            $"找不到状态机{fsmName}".LogError();
            return null;
        }
        /// <summary>
        /// 注册并开始状态机
        /// </summary>
        public bool RegisterAndStartFsm(string fsmName, Action<string, string> onStateChanged = null)
        {
            if (!_fsmDic.Value.TryGetValue(fsmName, out var fsm))
            {
                $"找不到Fsm{fsmName}".LogError();
                return false;
            }
            
            // A machine with no states is refused, and nothing is hooked for it.
            if (fsm.StateCount == 0)
            {
                $"Fsm{fsmName}没有状态".LogError();
                return false;
            }
            
            if (onStateChanged != null)
            {
                fsm.OnStateChanged(onStateChanged);
            }

            // On each frame, ChangeOrStartState is called once per stored state key in dictionary
            // order, and then Update runs. The callback is removed when the current scene unloads.
            // Calling this twice for one name hooks two callbacks.
            ActionKit.OnUpdate.Register(() =>
            {
                foreach (var state in fsm.States)
                {
                    fsm.ChangeOrStartState(state.Key);
                }
                fsm.Update();
            }).UnRegisterWhenCurrentSceneUnloaded();
            return true;
        }
        /// <summary>
        /// 注册并开始状态机
        /// </summary>
        public bool RegisterAndStartFsm(string fsmName, UnityEngine.GameObject dependency, Action<string, string> onStateChanged = null)
        {
            if (!_fsmDic.Value.TryGetValue(fsmName, out var fsm))
            {
                $"找不到Fsm{fsmName}".LogError();
                return false;
            }
            
            if (fsm.StateCount == 0)
            {
                $"Fsm{fsmName}没有状态".LogError();
                return false;
            }
            
            if (onStateChanged != null)
            {
                fsm.OnStateChanged(onStateChanged);
            }

            // Does the same per-frame work as the scene-bound overload, but the callback is
            // removed when dependency is destroyed.
            ActionKit.OnUpdate.Register(() =>
            {
                foreach (var state in fsm.States)
                {
                    fsm.ChangeOrStartState(state.Key);
                }
                fsm.Update();
            }).UnRegisterWhenGameObjectDestroyed(dependency);
            return true;
        }
        /// <summary>
        /// 注册所有状态机
        /// </summary>
        public bool RegisterAndStartAllFsm(Action<string, string> onStateChanged = null)
        {
            if (_fsmDic.Value.Count == 0)
            {
                $"没有状态机".LogError();
                return false;
            }
            // ToList runs every start before All inspects the results, so one failure does not
            // skip the rest. With three machines where the second has no states, all three are
            // attempted and the result is false.
            return _fsmDic.Value.Keys.Select(fsmName => RegisterAndStartFsm(fsmName, onStateChanged)).ToList().All(started => started);
        }
        
        
        /// <summary>
        /// 清除状态机状态
        /// </summary>
        public void ClearFsm(string fsmName)
        {
            if (!_fsmDic.Value.TryGetValue(fsmName, out var fsm))
            {
                $"找不到Fsm{fsmName}".LogError();
                return;
            }
            // Calls the machine's Clear but keeps its entry under the same name.
            fsm.Clear();
        }
        
        /// <summary>
        /// 清除所有状态机
        /// </summary>
        public void ClearAll()
        {
            foreach (var fsm in _fsmDic.Value.Values)
            {
                fsm.Clear();
            }
            // After this the registry is empty, so GetFsm and the start methods fail until
            // machines are registered again.
            _fsmDic.Value.Clear();
        }
        

        /// <summary>
        /// 通过状态机名称重置状态机
        /// </summary>
        public FSM<string> ResetFsm(string fsmName)
        {
            var fsm =GetFsm(fsmName);
            if (fsm != null)
            {
                // Only states that are StateMachine instances are reset. A missing name returns
                // the null from GetFsm, whose error is already logged.
                foreach (var state in fsm.States)
                {
                    if (state.Value is StateMachine machine)
                    {
                        machine.Reset();
                    }
                }
            }
            return fsm;
        }
        /// <summary>
        /// 通过状态机名称，状态名称重置状态机
        /// </summary>
        public StateMachine ResetStateMachine(string fsmName, string stateName)
        {
            // Returns null both when the lookup fails and when the state is not a StateMachine;
            // only a lookup failure logs an error.
            if (GetState(fsmName, stateName) is StateMachine stateMachine)
            {
                stateMachine.Reset();
                return stateMachine;
            }
            return null;
        }

        /// <summary>
        /// 通过可视化图注册节点
        /// </summary>
        public bool RegisterFromVisualizationGraph(VisualizationGraph visualizationGraph, bool enableRegisterEvent = true)
        {
            if (visualizationGraph == null)
            {
                $"VisualizationGraph为空注册失败".LogError();
                return false;
            }

            // Nodes are handled in the graph's list order, and other node types are ignored. With
            // enableRegisterEvent false, only states are added.
            foreach (var node in visualizationGraph.nodes)
            {
                // 状态机节点
                if (node is BaseStateMachineNode stateMachineNode)
                {
                    var fsm = GetOrAddFsm(stateMachineNode.FsmName);
                    var stateMachine = stateMachineNode.RegisterStateMachine();
                    fsm.AddState(stateMachineNode.StateName, stateMachine);
                }
                // 事件节点
                else if (node is BaseEventNode eventNode)
                {
                    if (enableRegisterEvent)
                    {
                        eventNode.RegisterEvent();
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// 只注册事件节点
        /// </summary>
        public bool OnlyRegisterEvent(VisualizationGraph visualizationGraph)
        {
            if (visualizationGraph == null)
            {
                $"VisualizationGraph为空注册失败".LogError();
                return false;
            }

            // Unlike RegisterFromVisualizationGraph, state machine nodes are skipped here.
            foreach (var node in visualizationGraph.nodes)
            {
                if (node is BaseEventNode eventNode)
                {
                    eventNode.RegisterEvent();
                }
            }
            return true;
        }
    }
}
