// Stand-in for Unity's UnityEngine.GameObject: components, activation with the lifecycle calls
// Unity makes, and the component lookups the code uses (interface types work too).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// A GameObject made this way is in the scene, and each component gets Awake and OnEnable as
        /// it is added.
        /// </summary>
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            AddTransform(components);
            Host.Register(this);
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
        }

        internal void AddTransform(Type[] types)
        {
            var t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.go = this;
            components.Insert(0, t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// True when the root is not a prefab: only scene objects get lifecycle calls and are found.
        /// </summary>
        internal bool InScene
        {
            get
            {
                Transform t = transform;
                while (t.parent != null) t = t.parent;
                return !t.gameObject.isPrefab && !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            if (!InScene) return;
            if (!wasActive && activeInHierarchy) Wake();
            else if (wasActive && !activeInHierarchy) Sleep();
        }

        /// <summary>
        /// Awake (first time only) then OnEnable for each component of this active subtree, as
        /// Unity does when an object becomes active in the scene.
        /// </summary>
        internal void Wake()
        {
            foreach (GameObject go in ActiveSubtree())
            {
                foreach (Component c in go.components.ToArray()) Host.Wake(c);
            }
        }

        internal void Sleep()
        {
            foreach (GameObject go in Subtree())
            {
                foreach (Component c in go.components.ToArray()) Host.Sleep(c);
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (GameObject go in child.gameObject.Subtree()) yield return go;
            }
        }

        IEnumerable<GameObject> ActiveSubtree() => Subtree().Where(go => go.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (InScene && activeInHierarchy) Host.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            (includeInactive ? Subtree() : ActiveSubtree()).SelectMany(go => go.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public static GameObject Find(string name) => Host.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }
}
