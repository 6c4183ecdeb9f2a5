// Stand-in for Unity's UnityEngine: Resources.Load over the files under Resources.Root; a prefab is a plain
// text file that builds a GameObject tree.
//
// A prefab is "<path>.prefab.txt", read line by line:
//   # a comment
//   Root/a/b: CompA, CompB          an object at a slash path (the first part is the root's name) with its
//                                   components (type names from any loaded assembly, any namespace; the
//                                   Transform is implicit). A trailing "(inactive)" or "!" makes it start
//                                   inactive. Missing parents on the path are made as plain objects.
//   Root/a.CompA.field = value      sets a field or property of that component ("x.y" reaches into members)
//   Root/a.transform.localPosition = 0,2,0    (likewise localScale, localEulerAngles, position ...)
//   Root/a.layer = 8                Root/a.tag = Player
// A value is read by the member's type: numbers, true/false, text, enum names, Vector2/Vector3 "x,y(,z)",
// Quaternion as Euler angles "x,y,z", Color "r,g,b(,a)"; a GameObject or Component member takes the path
// of an object in this prefab (for a Component, its component of the member's type); "@Some/Path"
// loads another resource instead; an asset (AudioClip, Texture2D ...) is the blank placeholder of that
// name; arrays and lists as "a; b; c"; "null" or nothing is null. Objects are declared before any values
// are set, whatever the line order. Sibling names must differ. Awake and OnEnable run on instances only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // A prefab (kept out of the scene; Instantiate makes live copies), a TextAsset, or a placeholder asset.
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance;
            var f = Path.Combine(Root, path);
            bool comp = typeof(Component).IsAssignableFrom(t), prefab = comp || t.IsAssignableFrom(typeof(GameObject));
            if (prefab && File.Exists(f + ".prefab.txt"))
            {
                var g = (GameObject)Cached(f + ".prefab.txt", () => Build(f + ".prefab.txt"));
                return comp ? g.GetComponent(t) : g;
            }
            if (t.IsAssignableFrom(typeof(TextAsset)))
                foreach (var x in new[] { ".txt", ".xml", ".bytes", ".json", ".csv" })
                    if (File.Exists(f + x))
                        return Cached(f + x, () => new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f + x), bytes = File.ReadAllBytes(f + x) });
            if (prefab || t == typeof(TextAsset)) return null;
            var a = t == typeof(Texture) ? typeof(Texture2D) : t;
            return Cached(a.Name + ":" + f, () =>
            {
                var o = (Object)Activator.CreateInstance(a);
                o.name = Path.GetFileName(path);
                return o;
            });
        }

        static Object Cached(string key, Func<Object> make) => cache.TryGetValue(key, out var o) ? o : cache[key] = make();

        static GameObject Build(string file)
        {
            GameObject root = null;
            var lines = File.ReadAllLines(file);
            for (int pass = 0; pass < 2; pass++)
                for (int i = 0; i < lines.Length; i++)
                {
                    var l = lines[i].Trim();
                    if (l == "" || l[0] == '#' || l.Contains('=') != (pass == 1)) continue;
                    try
                    {
                        if (pass == 0) Declare(ref root, l); else Assign(root, l);
                    }
                    catch (Exception e) { throw new FormatException(file + ":" + (i + 1) + ": " + e.Message, e); }
                }
            return root;
        }

        static void Declare(ref GameObject root, string l)
        {
            int c = l.IndexOf(':');
            string head = (c < 0 ? l : l.Substring(0, c)).Trim(), tail = c < 0 ? "" : l.Substring(c + 1).Trim();
            bool off = false;
            foreach (var m in new[] { "(inactive)", "!" })
            {
                if (head.EndsWith(m)) { off = true; head = head.Substring(0, head.Length - m.Length).Trim(); }
                if (tail.EndsWith(m)) { off = true; tail = tail.Substring(0, tail.Length - m.Length).Trim(); }
            }
            var parts = head.Split('/');
            if (root is null) root = new GameObject(parts[0], false);
            else if (parts[0] != root.name) throw new FormatException("a path must start with " + root.name);
            var g = root;
            foreach (var n in parts.Skip(1))
            {
                var k = g.transform.Find(n);
                if (k is null) (k = new GameObject(n, false).transform).Link(g.transform);
                g = k.gameObject;
            }
            if (off) g.active = false;
            foreach (var n in tail.Split(',').Select(s => s.Trim()))
                if (n != "" && n != "Transform") g.AddComponent(CompType(n));
        }

        static void Assign(GameObject root, string l)
        {
            int eq = l.IndexOf('=');
            string lhs = l.Substring(0, eq).Trim(), v = l.Substring(eq + 1).Trim();
            int dot = lhs.IndexOf('.', lhs.LastIndexOf('/') + 1);
            var g = Node(root, lhs.Substring(0, dot)).gameObject;
            var names = lhs.Substring(dot + 1).Split('.');
            if (names.Length == 1) { SetPath(g, names, 0, v, root); return; }
            object target = names[0] == "transform" ? g.transform : g.GetComponent(CompType(names[0]));
            SetPath(target ?? throw new FormatException("no " + names[0] + " on " + g.name), names, 1, v, root);
        }

        const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Sets o.n[i].n[i+1]...; members on the way are made when null and written back (for structs).
        static void SetPath(object o, string[] n, int i, string v, GameObject root)
        {
            MemberInfo m = null;
            for (var x = o.GetType(); m == null && x != null; x = x.BaseType) m = (MemberInfo)x.GetField(n[i], BF) ?? x.GetProperty(n[i], BF);
            var f = m as FieldInfo;
            var p = m as PropertyInfo ?? (f is null ? throw new FormatException("no member " + n[i] + " in " + o.GetType().Name) : null);
            var t = f?.FieldType ?? p.PropertyType;
            object val;
            if (i == n.Length - 1) val = Parse(v, t, root);
            else
            {
                val = (f != null ? f.GetValue(o) : p.GetValue(o)) ?? Activator.CreateInstance(t, true);
                SetPath(val, n, i + 1, v, root);
                if (p?.CanWrite == false) return;
            }
            if (f != null) f.SetValue(o, val); else p.SetValue(o, val);
        }

        static Transform Node(GameObject root, string path)
        {
            int s = path.IndexOf('/');
            var t = (s < 0 ? path : path.Substring(0, s)) == root.name ? root.transform.Find(s < 0 ? "" : path.Substring(s + 1)) : null;
            return t ?? throw new FormatException("no object " + path);
        }

        static object Parse(string v, Type t, GameObject root)
        {
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v == "" ? new string[0] : v.Split(';');
                var a = Array.CreateInstance(e, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Parse(items[i].Trim(), e, root), i);
                return t.IsArray ? a : Activator.CreateInstance(t, a);
            }
            if (t == typeof(string)) return v;
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Quaternion) || t == typeof(Color))
            {
                var f = v.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return t == typeof(Vector3) ? new Vector3(f[0], f[1], f[2]) : t == typeof(Vector2) ? new Vector2(f[0], f[1])
                    : t == typeof(Quaternion) ? Quaternion.Euler(f[0], f[1], f[2]) : (object)new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            }
            if (!typeof(Object).IsAssignableFrom(t)) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (v == "" || v == "null") return null;
            if (v[0] == '@') return Load(v.Substring(1), t);
            if (t.IsAssignableFrom(typeof(GameObject))) return Node(root, v).gameObject;
            if (typeof(Component).IsAssignableFrom(t)) return Node(root, v).GetComponent(t);
            return Load(v, t);
        }

        static Type CompType(string n)
        {
            if (!types.TryGetValue(n, out var t))
                types[n] = t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).OrderBy(a => a != typeof(Component).Assembly)
                    .SelectMany(a => a.GetTypes()).FirstOrDefault(x => (x.Name == n || x.FullName == n) && typeof(Component).IsAssignableFrom(x))
                    ?? throw new FormatException("no component type " + n);
            return t;
        }
    }
}
