// Stand-in for UnityEngine.Object: Unity's null for destroyed objects, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool Destroyed;
        private string _name = "";

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gives just the name; Unity's Object.ToString also appends the type in parentheses.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj)
        {
            var machine = obj is Component c ? c.gameObject.Machine : (obj as GameObject)?.Machine;
            if (!IsNull(obj))
                machine?.ToDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // worldPositionStays is ignored: the copy always keeps its local transform under the
            // parent, which Unity does only when the flag is false.
            return Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object
        {
            return Clone(original, parent, position, rotation);
        }

        private static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation)
            where T : Object
        {
            var source = original as GameObject ?? ((Component) (Object) original).gameObject;
            var map = new Dictionary<Object, Object>();
            Component.Holding = true;
            var copy = CopyTree(source, map);
            copy.transform.SetParent(parent, false);
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }

            foreach (var pair in map)
                if (pair.Value is Component component && !(component is Transform))
                    Remap(pair.Key, component, map);
            Component.Holding = false;
            foreach (var component in map.Values.OfType<Component>().ToList())
                if (copy.Machine.Pending != null)
                    copy.Machine.Pending.Add(component);
                else
                    component.Refresh();
            return (T) map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Every copy keeps its source's name, while Unity appends (Clone) to the root copy's
            // name.
            var copy = new GameObject(source.name, source.Machine);
            copy.SetActiveQuietly(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.Components.Where(c => !(c is Transform)))
                map[component] = copy.Attach((Component) Activator.CreateInstance(component.GetType(), true));
            foreach (var child in source.transform.Children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Copies every declared instance field, including private and non-serialized ones, while
        /// Unity's Instantiate copies only serialized fields. Instances of other classes are shared
        /// by reference here rather than copied as Unity does.
        /// </summary>
        private static void Remap(Object from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Delegate d:
                    return d.Target is Object t && map.TryGetValue(t, out var target)
                        ? Delegate.CreateDelegate(d.GetType(), target, d.Method)
                        : d;
                case Array array:
                    var copy = (Array) array.Clone();
                    for (var i = 0; i < copy.Length; i++)
                        copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList) Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }

            var listeners = value?.GetType().GetField("_listeners", BindingFlags.Instance | BindingFlags.NonPublic);
            if (listeners == null)
                return value;
            var unityEvent = Activator.CreateInstance(value.GetType());
            listeners.SetValue(unityEvent, CopyValue(listeners.GetValue(value), map));
            return unityEvent;
        }
    }
}
