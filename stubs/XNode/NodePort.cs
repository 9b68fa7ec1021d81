// Replacement for xNode's NodePort, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XNode
{
    /// <summary>An input or output of a node, connected to ports of the other direction.</summary>
    public class NodePort
    {
        public enum IO { Input, Output }

        private readonly List<NodePort> _connections = new List<NodePort>();

        public NodePort(string fieldName, Type valueType, IO direction, Node.ConnectionType connectionType,
            Node.TypeConstraint typeConstraint, bool dynamic, Node node)
        {
            this.fieldName = fieldName;
            ValueType = valueType;
            this.direction = direction;
            this.connectionType = connectionType;
            this.typeConstraint = typeConstraint;
            IsDynamic = dynamic;
            this.node = node;
        }

        public string fieldName { get; }
        public Node node { get; }
        public Type ValueType { get; }
        public IO direction { get; }
        public Node.ConnectionType connectionType { get; }
        public Node.TypeConstraint typeConstraint { get; }
        public bool IsDynamic { get; }
        public bool IsInput => direction == IO.Input;
        public bool IsOutput => direction == IO.Output;
        public bool IsConnected => _connections.Count != 0;

        /// <summary>The first connected port, or null.</summary>
        public NodePort Connection => _connections.Count != 0 ? _connections[0] : null;

        public List<NodePort> GetConnections()
        {
            return _connections.ToList();
        }

        public bool IsConnectedTo(NodePort port)
        {
            return _connections.Contains(port);
        }

        /// <summary>Connects an output to an input; an Override side drops its old connection first.</summary>
        public void Connect(NodePort port)
        {
            if (port == null) { Debug.LogWarning("Cannot connect to null port"); return; }
            if (port == this) { Debug.LogWarning("Cannot connect port to self."); return; }
            if (IsConnectedTo(port)) { Debug.LogWarning("Port already connected."); return; }
            if (direction == port.direction)
            {
                Debug.LogWarning("Cannot connect two " + (IsInput ? "input" : "output") + " ports: " + fieldName + " and " + port.fieldName);
                return;
            }
            if (port.connectionType == Node.ConnectionType.Override && port.IsConnected) port.ClearConnections();
            if (connectionType == Node.ConnectionType.Override && IsConnected) ClearConnections();
            _connections.Add(port);
            port._connections.Add(this);
            var from = IsOutput ? this : port;
            var to = IsOutput ? port : this;
            // This stub passes the output port first and the input second to both nodes'
            // OnCreateConnection. xNode passes the port Connect was called on first and the
            // argument second, whatever their directions.
            from.node.OnCreateConnection(from, to);
            to.node.OnCreateConnection(from, to);
        }

        public void Disconnect(NodePort port)
        {
            if (port == null || !_connections.Remove(port)) return;
            port._connections.Remove(this);
            node.OnRemoveConnection(this);
            port.node.OnRemoveConnection(port);
        }

        public void ClearConnections()
        {
            foreach (var port in _connections.ToArray())
            {
                Disconnect(port);
            }
        }
    }
}
