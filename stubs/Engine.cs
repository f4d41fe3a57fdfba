// A stand-in for Unity's player loop, physics and scene loading, done plainly and in Unity's
// order, for the host in example/ to drive one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float step = 0.02f;
        public static float time;
        static int frame;
        // The objects of the loaded scenes; a prefab is in none of them.
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(GameObject, float)> doomed = new List<(GameObject, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static string sceneToLoad;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float at;
            public int frame;
        }

        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            touching.Clear();
            Input.down.Clear();
            time = 0;
            sceneToLoad = null;
            SceneManager.sceneLoaded = null;
        }

        // Runs one frame and says whether a scene was loaded at its end.
        public static bool Frame()
        {
            time += step;
            frame++;
            // This stub never calls Awake, unlike Unity, which calls it before OnEnable and Start.
            // Here Start is the first message a script gets, in the first frame its object is
            // live.
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
                // times per frame to keep up with the fixed timestep.
                Call(b, "FixedUpdate");
            }
            Physics();
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                Call(b, "Update");
            }
            foreach (Routine r in routines.ToList())
            {
                if (r.owner.gameObject.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (r.frame < frame && r.at <= time + 0.001f)
                {
                    Resume(r);
                }
            }
            Input.down.Clear();
            foreach ((GameObject, float) d in doomed.ToList())
            {
                if (d.Item2 <= time + 0.001f)
                {
                    doomed.Remove(d);
                    Kill(d.Item1);
                }
            }
            if (sceneToLoad == null)
            {
                return false;
            }
            // Single mode drops every object but those kept with DontDestroyOnLoad.
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject g in objects.ToList())
            {
                if (!Root(g).kept)
                {
                    Kill(g);
                }
            }
            SceneManager.scenes[name]();
            SceneManager.active = name;
            SceneManager.sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
            return true;
        }

        public static List<T> Live<T>() where T : Component => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        internal static void Send(GameObject g, string method, object value = null)
        {
            foreach (Component c in g.components.ToList())
            {
                Call(c, method, value);
            }
        }

        // As in Unity, an exception thrown by a script is logged and the frame goes on.
        static void Call(Component c, string method, object value = null)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        static void Log(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);

        internal static void Resume(Routine r)
        {
            try
            {
                if (!r.steps.MoveNext())
                {
                    routines.Remove(r);
                    return;
                }
            }
            catch (Exception e)
            {
                Log(e);
                routines.Remove(r);
                return;
            }
            r.at = time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
            r.frame = frame;
            if (!routines.Contains(r))
            {
                routines.Add(r);
            }
        }

        // Axis-aligned boxes. As in Box2D, contacts are found before the bodies move: triggers, then
        // gravity, velocity and landing on colliders with no body (the floor).
        static void Physics()
        {
            List<BoxCollider2D> colliders = Live<BoxCollider2D>();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            foreach (BoxCollider2D a in colliders)
            {
                foreach (BoxCollider2D b in colliders)
                {
                    // Colliders of one body never touch each other.
                    if (a.isTrigger && !ReferenceEquals(a.attachedRigidbody, b.attachedRigidbody) && Overlap(a, b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        // Only OnTriggerEnter2D is sent; unlike Unity, there is no
                        // OnTriggerStay2D, OnTriggerExit2D or collision message.
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                    }
                }
            }
            touching = now;
            foreach (Rigidbody2D rb in Live<Rigidbody2D>())
            {
                rb.velocity += Physics2D.gravity * (rb.gravityScale * step);
                rb.transform.position += (Vector3)(rb.velocity * step);
                BoxCollider2D own = rb.GetComponent<BoxCollider2D>();
                if (own == null || own.isTrigger)
                {
                    continue;
                }
                foreach (BoxCollider2D c in colliders)
                {
                    if (!c.isTrigger && c.attachedRigidbody == null && rb.velocity.y <= 0 && Overlap(own, c))
                    {
                        // Only landing on top of a collider with no body is resolved. Unity's
                        // physics also pushes bodies out sideways or from below and lets two
                        // bodies collide with each other.
                        rb.transform.position += new Vector3(0, Max(c).y - Min(own).y, 0);
                        rb.velocity = new Vector2(rb.velocity.x, 0);
                    }
                }
            }
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b) => Min(a).x < Max(b).x && Min(b).x < Max(a).x && Min(a).y < Max(b).y && Min(b).y < Max(a).y;
        internal static Vector2 Min(BoxCollider2D c) => (Vector2)c.transform.position + c.size * -0.5f;
        internal static Vector2 Max(BoxCollider2D c) => (Vector2)c.transform.position + c.size * 0.5f;

        // Copies a prefab with its components' serialized fields; references inside it point at the copy.
        internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, copies);
            foreach ((Object from, Object to) in copies.Where(pair => pair.Key is Component))
            {
                for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        {
                            object value = f.GetValue(from);
                            f.SetValue(to, value is Object o && copies.TryGetValue(o, out Object mine) ? mine : value);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Clone(GameObject g, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(g.name) { tag = g.tag, layer = g.layer };
            copy.SetActive(g.activeSelf);
            copies[g] = copy;
            copies[g.transform] = copy.transform;
            foreach (Component c in g.components.Skip(1))
            {
                Component mine = (Component)Activator.CreateInstance(c.GetType());
                mine.gameObject = copy;
                copy.components.Add(mine);
                copies[c] = mine;
            }
            foreach (Transform child in g.transform.children)
            {
                Clone(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        static void Kill(GameObject g)
        {
            if (!g.destroyed)
            {
                g.destroyed = true;
                objects.Remove(g);
                // Unlike Unity, no OnDisable is sent before OnDestroy.
                Send(g, "OnDestroy");
                foreach (Transform child in g.transform.children)
                {
                    Kill(child.gameObject);
                }
            }
        }

        static GameObject Root(GameObject g) => g.transform.parent == null ? g : Root(g.transform.parent.gameObject);
    }
}
