// Stand-in for Unity's UnityEngine: Object (null checks, Destroy at the end of the frame, Instantiate
// deep-cloning a GameObject tree) and the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }

    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (!(obj is null) && !EngineHost.doomed.Contains(obj)) EngineHost.doomed.Add(obj);
        }

        // The components of type T on the active objects of the scene.
        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.All().SelectMany(g => g.comps).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);

        // Builds the copy out of the scene, copies the serialized fields (references into the copied
        // tree point at the copies), then places it and runs Awake/OnEnable if it is active.
        static T Clone<T>(T o, Transform parent, bool pose, Vector3 pos, Quaternion rot) where T : Object
        {
            var src = o as GameObject ?? (o as Component)?.gameObject;
            // An Object that is neither a GameObject nor a Component is copied with
            // MemberwiseClone, a shallow copy whose reference fields still point at the original's
            // lists and objects. Unity copies its serialized data instead.
            if (src is null) { var a = (T)o.MemberwiseClone(); a.name += "(Clone)"; return a; }
            var map = new Dictionary<object, object>();
            var g = Copy(src, map);
            foreach (var kv in map) if (kv.Key is Component c) Fields(c.GetType(), c, kv.Value, map);
            g.name = src.name + "(Clone)";
            if (pose) { g.transform.localPosition = pos; g.transform.localRotation = rot; }
            foreach (var x in g.Tree(true)) x.inScene = true;
            if (parent is null) EngineHost.roots.Add(g); else g.transform.Link(parent);
            if (g.activeInHierarchy) g.Notify(true);
            return (T)map[o];
        }

        static GameObject Copy(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer, active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (var c in s.comps)
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.comps.Add(n);
                    map[c] = n;
                }
            foreach (var k in s.transform.kids) Copy(k.gameObject, map).transform.Link(g.transform);
            return g;
        }

        const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Unity's serialization rule: public or [SerializeField] fields of serializable types.
        static void Fields(Type t, object s, object d, Dictionary<object, object> map)
        {
            for (; t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BF))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serialized(f.FieldType))
                        f.SetValue(d, Value(f.GetValue(s), map));
        }

        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsArray && Serialized(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0])
            || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        static object Value(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                // A null field of a [Serializable] class type stays null in the copy. Unity's
                // serializer would give the copy a new default instance there.
                case null: case string _: case ValueType _: return v;
                case Array a:
                    var n = (Array)a.Clone();
                    for (int i = 0; i < n.Length; i++) n.SetValue(Value(a.GetValue(i), map), i);
                    return n;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Value(e, map));
                    return nl;
                default:
                    var c = Activator.CreateInstance(v.GetType(), true);
                    Fields(v.GetType(), v, c, map);
                    return c;
            }
        }
    }
}
