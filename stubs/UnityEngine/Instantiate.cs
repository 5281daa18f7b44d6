// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, a deep copy of a hierarchy through its serialized fields, with inner references pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if ((object)source == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            root.name = source.name + "(Clone)";

            Transform from = source.m_Transform, to = root.m_Transform;
            to.Attach(parent);
            if (placed)
            {
                to.position = position;
                to.rotation = rotation;
            }
            else if (worldPositionStays)
            {
                Vector3 scale = from.lossyScale;
                to.position = from.position;
                to.rotation = from.rotation;
                if ((object)parent != null)
                {
                    Vector3 p = parent.lossyScale;
                    scale = new Vector3(p.x != 0f ? scale.x / p.x : 0f, p.y != 0f ? scale.y / p.y : 0f, p.z != 0f ? scale.z / p.z : 0f);
                }
                to.m_LocalScale = scale;
            }
            Engine.RefreshTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform from = source.m_Transform;
            GameObject copy = new GameObject(source.name, from is RectTransform, false);
            Transform to = copy.m_Transform;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform rect) ((RectTransform)to).m_SizeDelta = rect.m_SizeDelta;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Register(copy, clone);
                map[c] = clone;
            }
            foreach (Transform child in from.m_Children)
                CopyTree(child.m_GameObject, map).m_Transform.Attach(to);
            return copy;
        }

        // Copies what Unity serializes: public or [SerializeField] instance fields of serializable types.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value;
                if (TryCopy(f.GetValue(source), map, depth, out value)) f.SetValue(target, value);
            }
        }

        static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            // Value types are returned as they are, so Object references and class fields inside a
            // struct still point at the original's objects; Unity's Instantiate remaps Object
            // references inside serialized structs to the clones too.
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object obj)
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped)) copy = mapped;
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array list = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopy(array.GetValue(i), map, depth, out item)) list.SetValue(item, i);
                }
                copy = list;
                return true;
            }
            if (value is IList source && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object element in source)
                {
                    object item;
                    list.Add(TryCopy(element, map, depth, out item) ? item : null);
                }
                copy = list;
                return true;
            }
            // Unity's Instantiate gives the clone its own deserialized AnimationCurve and other
            // engine value classes, so changing the clone's curve leaves the original's curve
            // alone. This stub shares one instance between them.
            if (type.Assembly == s_Engine) return true;   // the engine's own value classes (AnimationCurve...) are shared
            if (depth >= 10) return false;
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(type);
            }
            CopyFields(value, instance, map, depth + 1);
            copy = instance;
            return true;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true))
                        list.Add(f);
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type type, bool allowCollection)
        {
            // This stub treats every struct as serializable, so a custom struct without
            // [Serializable] is still copied. Unity skips such a field, and the clone keeps the
            // value its constructor gave it.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return allowCollection && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(type.GetGenericArguments()[0], false);
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type == typeof(object)) return false;
            if (type.Assembly == s_Engine) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
        }
    }
}
