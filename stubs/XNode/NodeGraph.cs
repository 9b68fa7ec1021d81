// Replacement for xNode's NodeGraph, written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    /// <summary>A graph of nodes. The host wires it (AddNode, AddDynamicOutput/Input, Connect), then calls Load().</summary>
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node
        {
            return AddNode(typeof(T)) as T;
        }

        public virtual Node AddNode(Type type)
        {
            var node = (Node)CreateInstance(type);
            node.graph = this;
            node.EnsurePorts();
            nodes.Add(node);
            return node;
        }

        public virtual void Clear()
        {
            foreach (var node in nodes.ToArray())
            {
                node.ClearConnections();
            }
            nodes.Clear();
        }

        /// <summary>Host-side (not xNode's): the graph is loaded, i.e. wired; runs every node's Init() as loading does in Unity.</summary>
        public void Load()
        {
            foreach (var node in nodes.ToArray())
            {
                node.RunInit();
            }
        }
    }
}
