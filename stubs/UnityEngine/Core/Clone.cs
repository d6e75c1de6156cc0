// Stand-in for Unity's Object.Instantiate: copies a whole hierarchy the way Unity's serialization does,
// remapping references inside the copy to the copied objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// The copy is built inside one Engine.Batch. CopyTree first copies every object and component
    /// of the hierarchy into a map from original to copy. CopyFields then fills each copied
    /// component's fields, so a reference to any object in the source tree points to its copy.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly standIn = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            Engine.Batch(() =>
            {
                root = CopyTree(src, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component c) CopyFields(c, kv.Value, map);
                root.name = src.name + "(Clone)";
                Transform t = root.transform;
                if (parent != null) t.SetParent(parent, false);
                if (parent == null || worldStays || pos.HasValue)
                {
                    t.position = pos ?? src.transform.position;
                    t.rotation = rot ?? src.transform.rotation;
                }
            });
            return map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag };
            if (s.transform is RectTransform) Transform.MakeRect(g);
            map[s] = g;
            Transform st = s.transform, gt = g.transform;
            map[st] = gt;
            gt.localPosition = st.localPosition;
            gt.localRotation = st.localRotation;
            gt.localScale = st.localScale;
            foreach (Component c in s.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                g.components.Add(n);
                Engine.Added(n);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
            }
            foreach (Transform child in st.children)
            {
                Transform ct = CopyTree(child.gameObject, map).transform;
                ct._parent = gt;
                gt.children.Add(ct);
            }
            g.SetActive(s.activeSelf);
            return g;
        }

        // Game types: public or [SerializeField] fields of serializable types; stand-in types: every field.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (t.Assembly != standIn && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == standIn
                || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsAbstract);
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case string _: return v;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object o && map.TryGetValue(o, out Object n)
                        ? Delegate.CreateDelegate(x.GetType(), n, x.Method) : x).ToArray());
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
            }
            Type t = v.GetType();
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(Copy(e, map));
                return nl;
            }
            // Plain values, engine structs and system objects are shared or copied as they are.
            if (t.IsPrimitive || t.IsEnum || t.Assembly == typeof(object).Assembly || t.IsValueType && t.Assembly == standIn) return v;
            if (!t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != standIn) return v;
            object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
