// Stand-in for Unity's Component, Behaviour, MonoBehaviour, Transform and RectTransform: the
// hierarchy, the enabled flag with its OnEnable/OnDisable calls, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, enabledState, started;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        internal override bool IsEnabled => _enabled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!awoken || destroyed) return;
                if (value) Host.Wake(this);
                else Host.Sleep(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield, as Unity does; the frame loop resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Host.Step(coroutine);
            if (!coroutine.done) Host.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 position { get; set; }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

        public void SetAsFirstSibling()
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(0, this);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// Moving an object under an inactive parent disables it, and under an active one wakes it.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // worldPositionStays is ignored and the position is left as it was, unlike Unity,
            // which, when it is true, changes the local values so that the world position stays
            // the same.
            bool wasActive = go.InScene && go.activeInHierarchy;
            Attach(newParent);
            bool isActive = go.InScene && go.activeInHierarchy;
            if (!wasActive && isActive) go.Wake();
            else if (wasActive && !isActive) go.Sleep();
        }

        internal void Attach(Transform newParent)
        {
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (newParent == null) Host.Register(go);
        }

        /// <summary>
        /// A foreach walks a copy of the child list, so a child moved away during the loop is still
        /// visited, whereas Unity's enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect r = rect;
            if (axis == Axis.Horizontal) r.width = size;
            else r.height = size;
            rect = r;
        }
    }
}
