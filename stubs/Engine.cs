// Stand-in for the Unity engine (UnityEngine): the player loop (Awake, Start, Update), Instantiate
// and Destroy, and trigger physics. Engine is the host's own API of this stand-in. Not Unity's
// code; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // The live objects, for the host to look at.
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        // Forgets the whole scene, as when a new one is loaded.
        public static void Reset()
        {
            objects.Clear();
            touching.Clear();
            Networking.NetworkServer.Reset();
        }

        // One frame of dt seconds: Start, Update, then physics.
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
            {
                if (Runs(b)) Send(b, "Update");
            }
            // Each non-kinematic body moves once per Step by this frame's dt under a fixed 9.81
            // downward pull and stops dead at y = 0; Unity steps physics on its own fixed
            // timestep, takes gravity from Physics.gravity and has no built-in floor, so a body
            // falls on unless a collider stops it.
            foreach (Rigidbody body in Active().SelectMany(g => g.GetComponents<Rigidbody>()).Where(b => !b.isKinematic))
            {
                body.velocity.y -= 9.81f * dt;
                Vector3 p = body.transform.position + body.velocity * dt;
                if (p.y <= 0) { p.y = 0; body.velocity = Vector3.zero; }
                body.transform.position = p;
            }
            Triggers();
        }

        static IEnumerable<GameObject> Active() => objects.Where(g => g.activeInHierarchy).ToList();
        static IEnumerable<MonoBehaviour> Behaviours() => Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled);
        static bool Runs(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        // Colliders that come within their radii of each other touch.
        static void Triggers()
        {
            List<Collider> colliders = Active().SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any two enabled colliders on different objects touch here when their centres
                    // lie within the sum of their radii; Unity sends trigger messages only when at
                    // least one of the pair is a trigger and at least one has a Rigidbody.
                    if (a.gameObject != b.gameObject && Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius)
                    {
                        now.Add(touching.Contains((b, a)) ? (b, a) : (a, b));
                    }
                }
            }
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in now.Where(p => !before.Contains(p)).ToList())
            {
                Trigger(a, b, "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) in before.Where(p => !now.Contains(p)).ToList())
            {
                Trigger(a, b, "OnTriggerExit");
            }
        }

        static void Trigger(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour m in a.GetComponents<MonoBehaviour>()) if (Runs(m)) Send(m, message, b);
            foreach (MonoBehaviour m in b.GetComponents<MonoBehaviour>()) if (Runs(m)) Send(m, message, a);
        }

        // Calls a message by name, public or private, declared on the class or its nearest base.
        // An exception is logged and the frame goes on, as in Unity.
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                for (Type t = c.GetType(); t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                messages[(c.GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(c, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // Awake, once, on each component of a live object that is active in the hierarchy.
        internal static void Wake(GameObject root)
        {
            foreach (GameObject g in root.Tree().Where(g => g.live && g.activeInHierarchy).ToList())
            {
                foreach (Component c in g.components.Where(c => !c.awoken).ToList())
                {
                    c.awoken = true;
                    if (c is MonoBehaviour) Send(c, "Awake");
                }
            }
        }

        // Clones a game object's tree: new components, public fields copied, references inside the
        // tree pointed at the clone's counterparts; then Awake. The clone is live.
        internal static Object Clone(Object original, (Vector3, Quaternion)? pose)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from)) continue;
                for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly))
                    {
                        object value = f.GetValue(from);
                        f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object counterpart) ? counterpart : value);
                    }
                }
            }
            if (pose != null)
            {
                copy.transform.position = pose.Value.Item1;
                copy.transform.rotation = pose.Value.Item2;
            }
            Wake(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { active = source.active };
            copy.transform.SetParent(parent);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        internal static void Destroy(Object obj)
        {
            // Destroy acts at once in this stub; Unity defers it to the end of the current frame,
            // so the object still counts as live until then.
            if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject root = obj as GameObject ?? ((Component)obj).gameObject;
            root.transform.SetParent(null);
            foreach (GameObject g in root.Tree().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(x => x.destroyed = true);
                objects.Remove(g);
            }
        }
    }

    public class Collider : Behaviour
    {
        /// <summary>
        /// Every collider is a sphere of this radius around its transform's position in this stub;
        /// Unity's base Collider has no radius, and the shape comes from subclasses such as
        /// SphereCollider.
        /// </summary>
        public float radius = 0.05f;
    }

    public enum ForceMode { VelocityChange }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public struct Bounds
    {
        public Vector3 center;
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public Bounds bounds => new Bounds { center = transform.position };
    }

    public class MeshRenderer : Renderer { }
}

namespace UnityEngine.UI
{
    // Stand-in for Unity UI's Text: the string it shows.
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    // Stand-in: the game only imports this namespace.
    internal class UnityEvent { }
}
