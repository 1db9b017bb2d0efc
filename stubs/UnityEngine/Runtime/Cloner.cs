// Stand-in for Unity's Object.Instantiate copying (no Unity counterpart by name): a GameObject is copied with its children
// and components; a script's serialized fields (public or [SerializeField]) are copied as Unity's serializer would, with
// references to the original's own objects re-pointed to the copies; an engine component's fields are copied as they are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

    static class Cloner {
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null) {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> kv in map) {
                Component from = kv.Key as Component;
                if (from != null && !(from is Transform)) CopyFields(from, (Component)kv.Value, map);
            }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = placed ? position : source.transform.position;
            clone.transform.localRotation = placed ? rotation : source.transform.rotation;
            foreach (GameObject go in Engine.Subtree(clone))
                foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Engine.Refresh((MonoBehaviour)c);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject clone = new GameObject(source.name);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.hideFlags = source.hideFlags;
            if (!source.activeSelf) clone.SetActive(false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components) {
                if (c is Transform) continue;
                map[c] = clone.AddComponentRaw(c.GetType());
            }
            foreach (Transform child in source.transform.children.ToArray()) {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParentRaw(clone.transform);
            }
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            bool script = from is MonoBehaviour && from.GetType().Assembly != typeof(Object).Assembly;
            Type stop = script ? typeof(MonoBehaviour) : typeof(Behaviour);
            for (Type t = from.GetType(); t != null && t != stop && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    object v = script ? (Serialized(f) ? Copy(f.GetValue(from), f.FieldType, map, 0) : Skip) : Remap(f.GetValue(from), map);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        static bool Serialized(FieldInfo f) {
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object Remap(object v, Dictionary<Object, Object> map) {
            Object o = v as Object;
            Object c;
            return o != null && map.TryGetValue(o, out c) ? c : v;
        }

        // The value as Unity's serializer would copy it, or Skip when the type is not serialized (the field keeps its default).
        static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth) {
            if (typeof(Object).IsAssignableFrom(declared)) return Remap(v, map);
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || declared == typeof(decimal)) return v;
            // A null array, List or serializable class stays null in the copy, while Unity's
            // serializer writes an empty array or List, or a new instance, instead.
            if (v == null) return declared.IsArray || IsList(declared) || IsSerializableClass(declared) ? v : Skip;
            if (declared.IsArray && declared.GetArrayRank() == 1) {
                Type et = declared.GetElementType();
                Array src = (Array)v, dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) {
                    object e = Copy(src.GetValue(i), et, map, depth + 1);
                    if (e != Skip) dst.SetValue(e, i);
                }
                return dst;
            }
            if (IsList(declared)) {
                Type et = declared.GetGenericArguments()[0];
                IList src = (IList)v, dst = (IList)Activator.CreateInstance(declared);
                foreach (object item in src) {
                    object e = Copy(item, et, map, depth + 1);
                    dst.Add(e == Skip ? null : e);
                }
                return dst;
            }
            if (declared.IsValueType) return v;
            // Values of types from the engine's own assembly, such as an AnimationCurve, are
            // shared by reference with the original here, whereas Unity gives the copy its own
            // curve.
            if (declared.Assembly == typeof(Object).Assembly) return v;
            if (!IsSerializableClass(declared)) return Skip;
            // Past this depth the copy keeps the original's own instance, so both objects share
            // it; Unity's serializer never shares a plain serializable class between an object and
            // its copy.
            if (depth > 7) return v;
            Type type = declared;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (f.IsInitOnly || f.IsLiteral || !Serialized(f)) continue;
                    object e = Copy(f.GetValue(v), f.FieldType, map, depth + 1);
                    if (e != Skip) f.SetValue(copy, e);
                }
            }
            return copy;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsSerializableClass(Type t) {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }
    }
}
