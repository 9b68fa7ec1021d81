/*
 * Base for graph nodes that each drive one StateMachine state. Subclasses supply names, a
 * condition and typed action-port lists, and this class turns the actions wired to its dynamic
 * output ports into ActionKit sequences. Init names the state machine. RegisterStateMachine clears
 * it and binds its condition and its enter, exit, update, fixed-update and GUI callbacks. Each
 * callback builds a fresh sequence on every call and starts it either in the current scene or on a
 * given MonoBehaviour. Enter sequences also move Status from Started to Finished, which later
 * nodes read to chain states.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using XNode;

namespace Visualization
{
    public abstract class BaseStateMachineNode : Node, IBelongToVisualization
    {
        public abstract string NodeName { get; }
        public abstract string FsmName { get; }
        public abstract string StateName { get; }
        protected abstract bool OnCondition();

        /// <summary>
        /// Exposes the subclass condition as a delegate so it can be handed to
        /// StateMachine.OnCondition.
        /// </summary>
        public Func<bool> Condition => OnCondition;

        /// <summary>
        /// There is one instance per node, created with the node. Init names it and
        /// RegisterStateMachine replaces its callbacks, so both registration overloads return this
        /// same object.
        /// </summary>
        public StateMachine CurrentStateMachine { get; } = new StateMachine();

        public virtual ConditionType ConditionType { get; }

        public virtual ExecuteType EnterExecuteType { get; }

        public virtual ExecuteType ExitExecuteType { get; }

        /// <summary>
        /// Each read calls the matching Get method, so every access builds a new sequence from the
        /// ports as they are connected at that moment.
        /// </summary>
        public ISequence EnterSequence => GetEnterSequence();

        public ISequence ExitSequence => GetExitSequence();

        public ISequence UpdateSequence => GetUpdateSequence();

        public ISequence FixedUpdateSequence => GetFixedUpdateSequence();

        public ISequence OnGUISequence => GetOnGUISequence();


        /// <summary>
        /// The base returns null. The sequence builders use only the nameof of these properties to
        /// match port names, so overriding them does not change which ports are read.
        /// </summary>
        protected virtual List<ActionPort> EnterActions => null;
        protected virtual List<ActionPort> UpdateActions => null;
        protected virtual List<ActionPort> FixedUpdateActions => null;
        protected virtual List<ActionPort> OnGUIActions => null;
        protected virtual List<ActionPort> ExitActions => null;

        protected override void Init()
        {
            base.Init();
            CurrentStateMachine.SetName(StateName);
        }

        // Ensure output connection is of the same type as input
        public override void OnCreateConnection(NodePort from, NodePort to)
        {
            // Let Node class handle output replacement
            base.OnCreateConnection(from, to);
            // Dropping mismatched links stops, for example, an action port from staying connected
            // to a state-machine port.
            if (from.ValueType != to.ValueType)
            {
                from.Disconnect(to);
            }
        }

        // Return the correct value of an output port when requested
        public override object GetValue(NodePort port)
        {
            // Only the first connection is read, because the loop returns on its first pass; an
            // unconnected output or any input yields null.
            if (port.IsOutput)
            {
                foreach (var connection in port.GetConnections())
                {
                    return connection.node.GetValue(connection);
                }
            }

            return null;
        }


        // 重置状态机
        public virtual void Reset()
        {
            CurrentStateMachine.Reset();
        }

        // 清除状态机
        public virtual void Clear()
        {
            CurrentStateMachine.Clear();
        }

        /// <summary>
        /// Clear runs first so callbacks from an earlier registration are dropped. The lambdas read
        /// the sequence properties lazily, so each enter, exit or frame callback rebuilds its
        /// sequence from the current connections.
        /// </summary>
        public virtual StateMachine RegisterStateMachine()
        {
            Clear();
            CurrentStateMachine.OnCondition(Condition);
            CurrentStateMachine.OnEnter(() => EnterSequence.StartCurrentScene());
            CurrentStateMachine.OnExit(() => ExitSequence.StartCurrentScene());
            CurrentStateMachine.OnUpdate(() => UpdateSequence.StartCurrentScene());
            CurrentStateMachine.OnFixedUpdate(() => FixedUpdateSequence.StartCurrentScene());
            CurrentStateMachine.OnGUI(() => OnGUISequence.StartCurrentScene());
            return CurrentStateMachine;
        }

        /// <summary>
        /// Binds the same callbacks as the parameterless overload, but each sequence is started on
        /// the given MonoBehaviour instead of with StartCurrentScene.
        /// </summary>
        public virtual StateMachine RegisterStateMachine(MonoBehaviour dependency)
        {
            Clear();
            CurrentStateMachine.OnCondition(Condition);
            CurrentStateMachine.OnEnter(() => EnterSequence.Start(dependency));
            CurrentStateMachine.OnExit(() => ExitSequence.Start(dependency));
            CurrentStateMachine.OnUpdate(() => UpdateSequence.Start(dependency));
            CurrentStateMachine.OnFixedUpdate(() => FixedUpdateSequence.Start(dependency));
            CurrentStateMachine.OnGUI(() => OnGUISequence.Start(dependency));
            return CurrentStateMachine;
        }

        protected virtual ISequence GetEnterSequence()
        {
            // MySequence runs the connected enter actions one after another; any other ExecuteType
            // runs them in parallel.
            var sequence = EnterExecuteType == ExecuteType.MySequence ? ActionKit.Sequence() : ActionKit.Parallel();
            // This is appended inside the group, so in parallel mode the Started flag is set
            // alongside the actions rather than before them.
            sequence.Append(ActionKit.Callback(() => CurrentStateMachine.Status = ExecuteStatus.Started));
            foreach (var dynamicOutput in DynamicOutputs)
            {
                if (!dynamicOutput.IsConnected) continue;

                // Matches any dynamic port whose field name contains EnterActions, ignoring case,
                // so ports of the enterActions list qualify.
                if (dynamicOutput.fieldName.IndexOf(nameof(EnterActions), StringComparison.OrdinalIgnoreCase) < 0) continue;

                // The connected node is cast to BaseActionNode, and its Action is appended in port
                // order.
                var action = dynamicOutput.Connection.node.As<BaseActionNode>().Action;
                sequence.Append(action);
            }

            // The outer sequence waits for the whole group, so Finished is set only after every
            // enter action completes. With no connected actions, Finished is set right after
            // Started.
            return ActionKit.Sequence().Append(sequence).Append(ActionKit.Callback(() => CurrentStateMachine.Status = ExecuteStatus.Finished));
        }

        protected virtual ISequence GetExitSequence()
        {
            // Unlike enter, no status callbacks are added, so exiting leaves Status unchanged.
            var sequence = ExitExecuteType == ExecuteType.MySequence ? ActionKit.Sequence() : ActionKit.Parallel();
            foreach (var dynamicOutput in DynamicOutputs)
            {
                if (!dynamicOutput.IsConnected) continue;

                if (dynamicOutput.fieldName.IndexOf(nameof(ExitActions), StringComparison.OrdinalIgnoreCase) < 0) continue;

                var action = dynamicOutput.Connection.node.As<BaseActionNode>().Action;
                sequence.Append(action);
            }

            return sequence;
        }

        protected virtual ISequence GetUpdateSequence()
        {
            // Update, fixed-update and GUI actions always run in order; ExecuteType does not apply
            // to them.
            var sequence = ActionKit.Sequence();

            foreach (var dynamicOutput in DynamicOutputs)
            {
                if (!dynamicOutput.IsConnected) continue;

                if (dynamicOutput.fieldName.IndexOf(nameof(UpdateActions), StringComparison.OrdinalIgnoreCase) < 0) continue;

                // A fixedUpdateActions port also contains UpdateActions when case is ignored, so
                // it passes the first test. It is dropped here so fixed-update actions do not also
                // run in Update.
                if (dynamicOutput.fieldName.IndexOf(nameof(FixedUpdateActions), StringComparison.OrdinalIgnoreCase) >= 0) continue;

                var action = dynamicOutput.Connection.node.As<BaseActionNode>().Action;
                sequence.Append(action);
            }

            return sequence;
        }

        protected virtual ISequence GetFixedUpdateSequence()
        {
            var sequence = ActionKit.Sequence();

            foreach (var dynamicOutput in DynamicOutputs)
            {
                if (!dynamicOutput.IsConnected) continue;

                if (dynamicOutput.fieldName.IndexOf(nameof(FixedUpdateActions), StringComparison.OrdinalIgnoreCase) < 0) continue;

                var action = dynamicOutput.Connection.node.As<BaseActionNode>().Action;
                sequence.Append(action);
            }

            return sequence;
        }

        protected virtual ISequence GetOnGUISequence()
        {
            var sequence = ActionKit.Sequence();

            foreach (var dynamicOutput in DynamicOutputs)
            {
                if (!dynamicOutput.IsConnected) continue;

                if (dynamicOutput.fieldName.IndexOf(nameof(OnGUIActions), StringComparison.OrdinalIgnoreCase) < 0) continue;

                var action = dynamicOutput.Connection.node.As<BaseActionNode>().Action;
                sequence.Append(action);
            }

            return sequence;
        }
    }
}
