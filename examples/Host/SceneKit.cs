// Host (the engine's part): small helpers that build scene objects and wire graphs with xNode's editor calls.
using System;
using System.Linq;
using Microsoft.MixedReality.Toolkit.UI;
using QFrameworkExtension;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using XNode;

namespace Host
{
    public static class SceneKit
    {
        /// <summary>A new object under parent (a scene root when parent is null).</summary>
        public static GameObject Add(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
            {
                // Passing false keeps the new object's local position, rotation and scale as set,
                // instead of preserving its world pose.
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>An object the framework knows by name.</summary>
        public static GameObject Entity(string name, Transform parent, params Type[] components)
        {
            // EntityItem is placed first, ahead of the requested components.
            return Add(name, parent, components.Prepend(typeof(EntityItem)).ToArray());
        }

        /// <summary>
        /// Builds a window's children from "path|kind" specs; kinds: img, btn, text, tmp, input, trigger, audio, go
        /// (joined with '+'). Missing parents on the path are made as plain UI objects.
        /// </summary>
        public static T Window<T>(Transform parent, params string[] specs) where T : Component
        {
            GameObject window = Add(typeof(T).Name, parent, typeof(RectTransform), typeof(T));
            foreach (string spec in specs)
            {
                // A spec must contain '|'; without it, parts[1] throws.
                string[] parts = spec.Split('|');
                Transform at = window.transform;
                string[] names = parts[0].Split('/');
                // List a parent before its children. A missing parent is made plain here, and a
                // later spec for that same path would add a second object with the same name.
                for (int i = 0; i < names.Length - 1; i++)
                {
                    at = at.Find(names[i]) ?? Add(names[i], at, typeof(RectTransform)).transform;
                }
                // An unknown kind such as "go" adds no component, leaving only the RectTransform.
                Add(names[^1], at, parts[1].Split('+').SelectMany(ComponentsOf).Prepend(typeof(RectTransform)).ToArray());
            }
            // Hides the selected-state images, including inactive ones. "SureSelect" starts
            // hidden, while "SureNoSelect" and "OfflineUnSelect" stay shown.
            foreach (Image image in window.GetComponentsInChildren<Image>(true).Where(image => image.name.Contains("Select") && !image.name.Contains("NoSelect") && !image.name.Contains("UnSelect")))
            {
                image.gameObject.SetActive(false);
            }
            return window.GetComponent<T>();
        }

        private static Type[] ComponentsOf(string kind)
        {
            return kind switch
            {
                "img" => new[] { typeof(Image) },
                "btn" => new[] { typeof(Interactable), typeof(PressableButtonHoloLens2), typeof(BoxCollider) },
                "text" => new[] { typeof(Text) },
                "tmp" => new[] { typeof(TextMeshProUGUI) },
                "input" => new[] { typeof(TMP_InputField) },
                "trigger" => new[] { typeof(Interactable), typeof(BoxCollider) },
                "audio" => new[] { typeof(AudioSource) },
                _ => Type.EmptyTypes
            };
        }

        /// <summary>A scene object by full path ("Root/Child"), else by entity name.</summary>
        public static GameObject Find(string path)
        {
            // A path without '/' skips the full-path search and goes straight to the entity
            // lookup. The final line retries by full path only when both miss.
            GameObject found = path.Contains('/') ? GameObjectFinder.FindObjectByFullPath(path, true) : null;
            if (found == null && EntityFrameComponent.Instance != null)
            {
                found = EntityFrameComponent.Instance.GetEntity<Transform>(path)?.gameObject;
            }
            return found != null ? found : GameObjectFinder.FindObjectByFullPath(path, true);
        }

        /// <summary>A blank audio clip of the given length (no sound data exists here).</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            // Creates a 44100 Hz mono clip, with the length truncated to whole samples: 0.2 s
            // gives 8820.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        /// <summary>Adds the next dynamic output of a list field ("actions 0", "actions 1", ...) and connects it to the node's input.</summary>
        public static void Link(Node from, string listField, Node to)
        {
            // Counting existing ports with the same prefix makes successive calls produce "Actions
            // 0", "Actions 1" and so on. All calls for one list must therefore use the same field
            // name. The target's first input is the one connected.
            NodePort input = to.Inputs.First();
            int index = from.DynamicOutputs.Count(port => port.fieldName.StartsWith(listField + " "));
            from.AddDynamicOutput(input.ValueType, XNode.Node.ConnectionType.Override, XNode.Node.TypeConstraint.None, listField + " " + index).Connect(input);
        }

        /// <summary>Connects a state's NextStateMachine to the next state's LastStateMachine.</summary>
        public static void Next(Node from, Node to)
        {
            from.GetOutputPort("NextStateMachine").Connect(to.GetInputPort("LastStateMachine"));
        }

        public static T Node<T>(NodeGraph graph, Action<T> setup) where T : Node
        {
            T node = graph.AddNode<T>();
            // setup runs before the node is returned, so a lambda may capture loop variables.
            setup(node);
            return node;
        }

        /// <summary>Sets a (possibly private) serialized field, as the scene file would.</summary>
        public static void Set(object target, string field, object value)
        {
            // Throws if the runtime type has no instance field of that name. Private fields
            // declared on base classes are not found.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
