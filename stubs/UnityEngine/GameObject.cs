// Stand-in for Unity's UnityEngine: GameObject, Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, inScene;
        /// <summary>
        /// Any tag string is accepted here, while Unity throws when a tag is set that is not
        /// defined in its tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others. A layer of 32 or more would also wrap in the raycast's "1 &lt;&lt; layer" mask
        /// test.
        /// </summary>
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object", params Type[] components) : this(name, true)
        {
            EngineHost.roots.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        // Out of the scene when !scene (prefab templates, copies under construction).
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            inScene = scene;
            comps.Add(transform = new Transform { go = this });
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.p is null ? inScene : transform.p.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Notify(value);
        }

        internal void Notify(bool on)
        {
            foreach (var c in comps.ToArray()) c.Wake(on);
            foreach (var k in transform.kids.ToArray()) if (k.go.active) k.go.Notify(on);
        }

        internal IEnumerable<GameObject> Tree(bool all)
        {
            if (!all && !active) yield break;
            yield return this;
            foreach (var k in transform.kids.ToArray())
                foreach (var g in k.go.Tree(all)) yield return g;
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            comps.Add(c);
            if (activeInHierarchy) c.Wake(true);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().ToArray();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            foreach (var c in comps.ToArray()) got |= EngineHost.Send(c, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        // This object's component, else the nearest parent's.
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parent)
                if (t.go.GetComponent<T>() is T c) return c;
            return default;
        }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);

        // Its object became active (Awake once, then OnEnable) or inactive (OnDisable, coroutines end).
        internal void Wake(bool on)
        {
            bool enabled = (this as Behaviour)?.enabled == true;
            if (on)
            {
                if (!awoken) { awoken = true; EngineHost.Call(this, "Awake"); }
                if (enabled) EngineHost.Call(this, "OnEnable");
            }
            else
            {
                if (enabled) EngineHost.Call(this, "OnDisable");
                (this as MonoBehaviour)?.StopAllCoroutines();
            }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (awoken && go.activeInHierarchy) EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs to its first yield now, then after Update each frame (EngineHost.Resume).
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { e = routine, owner = this };
            EngineHost.routines.Add(c);
            EngineHost.Resume(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) => routine.done = true;
        public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineHost.routines) if (c.e == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in EngineHost.routines) if (ReferenceEquals(c.owner, this)) c.done = true; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator e;
        internal MonoBehaviour owner;
        internal bool done;
        internal double until;
        internal Coroutine wait;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float s;
        public WaitForSeconds(float seconds) => s = seconds;
    }
}
