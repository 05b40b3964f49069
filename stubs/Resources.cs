// Stand-in for the Unity engine (UnityEngine): Resources.Load reads a prefab from
// Resources/<path>.json beside the program. Not Unity's code; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        static Dictionary<string, Type> types;

        public static Object Load(string path) => Load(path, typeof(GameObject));

        // Each path is read once; later calls give the same asset.
        public static Object Load(string path, Type type)
        {
            // The type argument is ignored in this stub: the asset is always a GameObject, so
            // Load<T> with any other T gives null through the as cast; Unity returns the object of
            // the asked type at that path.
            if (!assets.TryGetValue(path, out GameObject asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (File.Exists(file))
                {
                    using JsonDocument json = JsonDocument.Parse(File.ReadAllText(file));
                    List<(Component, FieldInfo, string)> references = new List<(Component, FieldInfo, string)>();
                    asset = Build(json.RootElement, null, references);
                    foreach ((Component c, FieldInfo f, string target) in references)
                    {
                        GameObject g = target.StartsWith("./") ? asset.transform.Find(target.Substring(2))?.gameObject : Load(target) as GameObject;
                        f.SetValue(c, f.FieldType == typeof(GameObject) ? g : g?.GetComponent(f.FieldType));
                    }
                }
                assets[path] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // {"name", "position", "active", "components": [{"type", field: value...}], "children": [...]}
        static GameObject Build(JsonElement e, Transform parent, List<(Component, FieldInfo, string)> references)
        {
            GameObject g = new GameObject(e.GetProperty("name").GetString(), false);
            g.transform.SetParent(parent);
            if (e.TryGetProperty("position", out JsonElement p)) g.transform.localPosition = (Vector3)Value(p, typeof(Vector3));
            if (e.TryGetProperty("active", out JsonElement a)) g.active = a.GetBoolean();
            foreach (JsonElement c in e.TryGetProperty("components", out JsonElement cs) ? cs.EnumerateArray() : Enumerable.Empty<JsonElement>())
            {
                Component component = (Component)Activator.CreateInstance(FindType(c.GetProperty("type").GetString()));
                g.Attach(component);
                foreach (JsonProperty field in c.EnumerateObject().Where(f => f.Name != "type"))
                {
                    FieldInfo f = component.GetType().GetField(field.Name) ?? throw new Exception("No field " + field.Name + " on " + component.GetType().Name);
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) references.Add((component, f, field.Value.GetString()));
                    else f.SetValue(component, Value(field.Value, f.FieldType));
                }
            }
            foreach (JsonElement child in e.TryGetProperty("children", out JsonElement ch) ? ch.EnumerateArray() : Enumerable.Empty<JsonElement>())
            {
                Build(child, g.transform, references);
            }
            return g;
        }

        static object Value(JsonElement v, Type type)
        {
            if (type == typeof(Vector3))
            {
                float[] xyz = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }
            if (type.IsEnum) return Enum.Parse(type, v.GetString());
            return JsonSerializer.Deserialize(v.GetRawText(), type);
        }

        static Type FindType(string name)
        {
            if (types == null || !types.ContainsKey(name)) types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(t => t != null); } })
                .Where(t => typeof(Component).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(t => t.Key, t => t.First());
            return types.TryGetValue(name, out Type type) ? type : throw new Exception("No component type " + name);
        }
    }
}
