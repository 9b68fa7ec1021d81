// Replacement for xNode's Node, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    /// <summary>A node of a NodeGraph. Static ports come from [Input]/[Output] fields; dynamic ports are added by name.</summary>
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue { Never, Unconnected, Always }

        public enum ConnectionType { Multiple, Override }

        public enum TypeConstraint { None, Inherited, Strict, InheritedInverse, InheritedAny }

        public NodeGraph graph;

        private List<NodePort> _ports;

        public IEnumerable<NodePort> Ports
        {
            get { EnsurePorts(); return _ports.ToArray(); }
        }

        public IEnumerable<NodePort> Inputs => Ports.Where(p => p.IsInput).ToArray();
        public IEnumerable<NodePort> Outputs => Ports.Where(p => p.IsOutput).ToArray();
        public IEnumerable<NodePort> DynamicOutputs => Ports.Where(p => p.IsDynamic && p.IsOutput).ToArray();

        /// <summary>
        /// In this stub, Init is reached through RunInit, which NodeGraph.Load calls for each node.
        /// xNode instead calls Init from the node's OnEnable, so in Unity it runs whenever the node
        /// asset is enabled.
        /// </summary>
        protected virtual void Init() { }

        internal void RunInit()
        {
            Init();
        }

        /// <summary>
        /// This stub returns null without a word. xNode's base GetValue also returns null, but
        /// first logs a warning that the node type has no GetValue override.
        /// </summary>
        public virtual object GetValue(NodePort port)
        {
            return null;
        }

        public virtual void OnCreateConnection(NodePort from, NodePort to) { }

        public virtual void OnRemoveConnection(NodePort port) { }

        public bool HasPort(string fieldName)
        {
            return GetPort(fieldName) != null;
        }

        public NodePort GetPort(string fieldName)
        {
            EnsurePorts();
            return _ports.FirstOrDefault(p => p.fieldName == fieldName);
        }

        public NodePort GetInputPort(string fieldName)
        {
            var port = GetPort(fieldName);
            return port != null && port.IsInput ? port : null;
        }

        public NodePort GetOutputPort(string fieldName)
        {
            var port = GetPort(fieldName);
            return port != null && port.IsOutput ? port : null;
        }

        public NodePort AddDynamicInput(Type type, ConnectionType connectionType = ConnectionType.Multiple,
            TypeConstraint typeConstraint = TypeConstraint.None, string fieldName = null)
        {
            return AddDynamicPort(type, NodePort.IO.Input, connectionType, typeConstraint, fieldName);
        }

        public NodePort AddDynamicOutput(Type type, ConnectionType connectionType = ConnectionType.Multiple,
            TypeConstraint typeConstraint = TypeConstraint.None, string fieldName = null)
        {
            return AddDynamicPort(type, NodePort.IO.Output, connectionType, typeConstraint, fieldName);
        }

        private NodePort AddDynamicPort(Type type, NodePort.IO direction, ConnectionType connectionType,
            TypeConstraint typeConstraint, string fieldName)
        {
            EnsurePorts();
            if (fieldName == null)
            {
                var prefix = direction == NodePort.IO.Input ? "dynamicInput_" : "dynamicOutput_";
                var i = 0;
                while (HasPort(prefix + i)) i++;
                fieldName = prefix + i;
            }
            else if (HasPort(fieldName))
            {
                Debug.LogWarning("Port '" + fieldName + "' already exists in " + name);
                return GetPort(fieldName);
            }
            var port = new NodePort(fieldName, type, direction, connectionType, typeConstraint, true, this);
            _ports.Add(port);
            return port;
        }

        public void RemoveDynamicPort(string fieldName)
        {
            var port = GetPort(fieldName);
            if (port == null) throw new ArgumentException("port " + fieldName + " doesn't exist");
            RemoveDynamicPort(port);
        }

        public void RemoveDynamicPort(NodePort port)
        {
            if (port == null) throw new ArgumentNullException(nameof(port));
            if (!port.IsDynamic) throw new ArgumentException("cannot remove static port " + port.fieldName);
            port.ClearConnections();
            _ports.Remove(port);
        }

        public void ClearConnections()
        {
            foreach (var port in Ports)
            {
                port.ClearConnections();
            }
        }

        /// <summary>Creates the static ports from the [Input]/[Output] fields of the class and its bases (once).</summary>
        internal void EnsurePorts()
        {
            if (_ports != null) return;
            _ports = new List<NodePort>();
            var types = new List<Type>();
            for (var t = GetType(); t != null && t != typeof(Node); t = t.BaseType) types.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var field in types.SelectMany(t => t.GetFields(flags)))
            {
                var attribute = field.GetCustomAttribute<PortAttribute>();
                if (attribute == null || attribute.dynamicPortList || _ports.Any(p => p.fieldName == field.Name)) continue;
                _ports.Add(new NodePort(field.Name, field.FieldType, attribute is InputAttribute ? NodePort.IO.Input : NodePort.IO.Output,
                    attribute.connectionType, attribute.typeConstraint, false, this));
            }
        }

        /// <summary>What [Input] and [Output] fields say about their port.</summary>
        public abstract class PortAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            public TypeConstraint typeConstraint;
            public bool dynamicPortList;

            protected PortAttribute(ShowBackingValue backingValue, ConnectionType connectionType,
                TypeConstraint typeConstraint, bool dynamicPortList)
            {
                this.backingValue = backingValue;
                this.connectionType = connectionType;
                this.typeConstraint = typeConstraint;
                this.dynamicPortList = dynamicPortList;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : PortAttribute
        {
            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected,
                ConnectionType connectionType = ConnectionType.Multiple,
                TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
                : base(backingValue, connectionType, typeConstraint, dynamicPortList)
            {
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : PortAttribute
        {
            /// <summary>
            /// In xNode, an [Output] port's backingValue defaults to ShowBackingValue.Never. This
            /// stub defaults it to Unconnected, the same as [Input].
            /// </summary>
            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected,
                ConnectionType connectionType = ConnectionType.Multiple,
                TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
                : base(backingValue, connectionType, typeConstraint, dynamicPortList)
            {
            }
        }

        /// <summary>Where the node appears in the editor's create menu (editor only).</summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class CreateNodeMenuAttribute : Attribute
        {
            public string menuName;
            public int order;

            public CreateNodeMenuAttribute(string menuName)
            {
                this.menuName = menuName;
            }

            public CreateNodeMenuAttribute(string menuName, int order)
            {
                this.menuName = menuName;
                this.order = order;
            }
        }
    }
}
