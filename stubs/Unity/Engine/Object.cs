// Stand-in for Unity's UnityEngine.Object: Unity's null once destroyed, Instantiate cloning a whole
// hierarchy with inner references pointed at the clones, Destroy at the end of the frame,
// FindObjectOfType over the active scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        /// <summary>
        /// The position and rotation are ignored here, as in the overload below, unlike Unity,
        /// which places the clone at them.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Instantiate(original, parent);

        /// <summary>
        /// Clones the original's whole GameObject hierarchy, copies the fields of every component and
        /// points the references into that hierarchy at their clones; the clone gets its Awake and
        /// OnEnable calls once it is placed, if it lands active in the scene.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // A ScriptableObject or TextAsset comes back as the same object here, unlike Unity,
            // which returns a new copy of it.
            if (original is ScriptableObject || original is TextAsset) return original;
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.Attach(parent);
            else Host.Register(clone);
            foreach (var pair in map)
            {
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            if (clone.InScene && clone.activeInHierarchy) clone.Wake();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, false);
            clone.activeSelfField = source.activeSelfField;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.Attach(clone.transform);
            }
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object || value is string || value.GetType().IsValueType) return value;
            if (value is Events.UnityEventBase unityEvent)
                return unityEvent.CloneFor(o => o != null && map.TryGetValue(o, out object m) ? m : o);
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in dictionary) copy[Remap(entry.Key, map)] = Remap(entry.Value, map);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// The object goes at the end of the current frame (or of the next one when called between
        /// frames), so it still counts as a child until then.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj) Host.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which moves the object's root into a scene that is kept
        /// when another scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }
}
