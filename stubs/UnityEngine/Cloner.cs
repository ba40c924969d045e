// Stand-in for the engine (UnityEngine): Instantiate. The whole hierarchy is cloned with copies of
// its components' serialized fields (public or [SerializeField]; all of the stand-in's own); a
// reference into the original hierarchy points into the clone, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject go) return CloneHierarchy(go, parent, worldPositionStays);
            if (original is Component c)
            {
                GameObject clone = CloneHierarchy(c.gameObject, parent, worldPositionStays);
                return clone.components[c.gameObject.components.IndexOf(c)];
            }
            // Any other object is copied field by field without serialization, so its reference
            // fields stay shared with the original, unlike the engine, which copies the serialized
            // data of such objects.
            Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = MakeObjects(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                    if (from is Behaviour b) ((Behaviour)pair.Value).enabledSelf = b.enabledSelf;
                }
            Host.AddRoot(root);
            Vector3 pos = original.transform.position;
            Quaternion rot = original.transform.rotation;
            if (parent != null) root.transform.SetParent(parent, false);
            if (worldPositionStays) { root.transform.position = pos; root.transform.rotation = rot; }
            foreach (var pair in map)
                if (pair.Value is Component added) Host.ComponentAdded(added);
            return root;
        }

        static GameObject MakeObjects(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(original.name, true) { tag = original.tag, layer = original.layer, active = original.active };
            map[original] = clone;
            foreach (Component c in original.components)
            {
                if (c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AttachComponent(copy);
                map[c] = copy;
            }
            if (parent != null) { clone.transform.parentT = parent; parent.children.Add(clone.transform); }
            foreach (Transform child in original.transform.children)
                if (!child.destroyed) MakeObjects(child.gameObject, clone.transform, map);
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Cloner).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
                    if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
            }
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            if (value is UnityEventBase ev) return ev.CloneFor(d => Remap(d, map));
            // An instance of a plain serializable class is shared by the original and the clone
            // here, whereas the engine gives the clone its own copy.
            return value;
        }

        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            if (d.Target is Object o && map.TryGetValue(o, out Object mapped))
                return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
            return d;
        }
    }
}
