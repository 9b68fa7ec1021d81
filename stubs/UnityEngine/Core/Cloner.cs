// Stand-in for Unity's UnityEngine (engine): what Object.Instantiate does – copies a GameObject tree (or a ScriptableObject or
// other asset), carrying over the fields Unity serializes and remapping references into the copied tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<(Type, bool), FieldInfo[]> fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();
        private static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(Transform), typeof(RectTransform), typeof(GameObject)
        };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldPositionStays, position, rotation);
                case Component c:
                    CloneTree(c.gameObject, parent, worldPositionStays, position, rotation, c, out Component mapped);
                    return mapped;
                case ScriptableObject so:
                {
                    var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    CopyFields(so, clone, new Dictionary<Object, Object>());
                    clone.name = so.name + "(Clone)";
                    clone.Created();
                    return clone;
                }
                default:
                {
                    Object clone = original.ShallowCopy();
                    clone.name = original.name + "(Clone)";
                    return clone;
                }
            }
        }

        private static GameObject CloneTree(GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            return CloneTree(source, parent, worldPositionStays, position, rotation, null, out _);
        }

        private static GameObject CloneTree(GameObject source, Transform parent, bool worldPositionStays, Vector3? position,
            Quaternion? rotation, Component wanted, out Component mapped)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var copies = new List<GameObject>();
            GameObject root = CopyObject(source, null, map, pairs, copies);
            root.name = source.name + "(Clone)";

            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map);
            }

            Transform rootTransform = root.m_Transform;
            Transform sourceTransform = source.m_Transform;
            Vector3 worldPos = position ?? sourceTransform.position;
            Quaternion worldRot = rotation ?? sourceTransform.rotation;
            if (parent != null) rootTransform.Reparent(parent);
            if (position.HasValue || worldPositionStays || parent == null)
            {
                rootTransform.position = worldPos;
                rootTransform.rotation = worldRot;
            }
            if (parent != null && worldPositionStays && !position.HasValue)
            {
                Vector3 ws = sourceTransform.lossyScale, ps = parent.lossyScale;
                rootTransform.localScale = new Vector3(ps.x == 0f ? ws.x : ws.x / ps.x, ps.y == 0f ? ws.y : ws.y / ps.y, ps.z == 0f ? ws.z : ws.z / ps.z);
            }

            bool asset = parent != null && parent.gameObject.m_IsAsset;
            foreach (GameObject copy in copies) copy.m_IsAsset = asset;
            if (root.IsLive) Engine.LiveChanged(root, true);

            mapped = wanted != null && map.TryGetValue(wanted, out Object m) ? (Component)m : null;
            return root;
        }

        private static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map,
            List<(Component, Component)> pairs, List<GameObject> copies)
        {
            var copy = new GameObject(source.name, source.m_Transform is RectTransform, true);
            copies.Add(copy);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.m_Transform] = copy.m_Transform;
            copy.m_Transform.CopyLocal(source.m_Transform);
            if (source.m_Transform is RectTransform srcRect) ((RectTransform)copy.m_Transform).CopyRect(srcRect);
            if (parent != null) copy.m_Transform.Reparent(parent);

            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var componentCopy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)componentCopy).m_Enabled = b.m_Enabled;
                if (c is Collider col) ((Collider)componentCopy).enabled = col.enabled;
                copy.AttachComponent(componentCopy);
                map[c] = componentCopy;
                pairs.Add((c, componentCopy));
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                CopyObject(child.m_GameObject, copy.m_Transform, map, pairs, copies);
            }
            return copy;
        }

        /// <summary>
        /// Engine-side types (namespace UnityEngine*/TMPro in this assembly) keep all their state like Unity's native components;
        /// script types copy what Unity serializes: public or [SerializeField], not [NonSerialized], static or readonly.
        /// </summary>
        private static FieldInfo[] Fields(Type type, bool engineSide)
        {
            if (fieldCache.TryGetValue((type, engineSide), out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
            {
                bool copyAllFields = engineSide && IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!copyAllFields && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    if (!IsSerializableType(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            }
            FieldInfo[] result = list.ToArray();
            fieldCache[(type, engineSide)] = result;
            return result;
        }

        private static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return t.Assembly == typeof(Object).Assembly && (ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro"));
        }

        private static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            // Arrays and lists whose elements are themselves arrays or lists pass here up to the
            // depth limit and get copied; Unity does not serialize such nested collections, so its
            // clones leave those fields unset.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsInterface || t.IsAbstract || t.IsPointer || t.IsGenericTypeDefinition) return false;
            if ((t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), true))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null list, array or [Serializable]-class field stays null in the copy; Unity's
            // Instantiate gives the clone an empty collection or a new default instance of the
            // field's type instead.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
            if (depth > MaxDepth) return null;
            if (value is Array array)
            {
                Type element = vt.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = vt.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            if (vt.IsValueType && vt.Namespace != null && vt.Namespace.StartsWith("UnityEngine")) return value;
            // The copy is built from the value's runtime type, so an instance of a subclass keeps
            // its type and extra fields; Unity serializes plain classes by the field's declared
            // type, so its clone holds only the declared type's part.
            object target = vt.IsValueType ? value : Create(vt);
            foreach (FieldInfo f in Fields(vt, false))
            {
                f.SetValue(target, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            }
            return target;
        }

        private static object Create(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
