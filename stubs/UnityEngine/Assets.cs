// Resources.Load for the stand-in: the file Resources/<path>.<ext> beside the program. Text and bytes give a TextAsset,
// a sound file an AudioClip, a .prefab (JSON, see DESIGN.md) a GameObject asset outside the scene, with blank placeholders
// for the object fields of game components that the file leaves empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Assets
    {
        static readonly string[] TEXT_EXTENSIONS = { ".txt", ".bytes", ".csv", ".xml", ".json" };
        static readonly string[] SOUND_EXTENSIONS = { ".wav", ".ogg", ".mp3" };
        const int MAX_PLACEHOLDER_DEPTH = 4;

        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static Dictionary<string, string> s_index;
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>The Resources folder: beside the program unless set.</summary>
        internal static string s_root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Clear()
        {
            s_cache.Clear();
            s_index = null;
        }

        /// <summary>
        /// Unity's Resources.Load reads built resources, but this reads the raw file under s_root,
        /// keyed by its path without extension; a miss is cached as null, so a file added later
        /// stays unseen until Clear.
        /// </summary>
        internal static Object Load(string i_path)
        {
            if (string.IsNullOrEmpty(i_path))
            {
                return null;
            }
            if (s_cache.TryGetValue(i_path, out Object cached))
            {
                return cached;
            }
            Object asset = null;
            if (Index().TryGetValue(i_path.Replace('\\', '/'), out string file))
            {
                asset = LoadFile(i_path, file);
            }
            s_cache[i_path] = asset;
            return asset;
        }

        static Dictionary<string, string> Index()
        {
            if (s_index != null)
            {
                return s_index;
            }
            s_index = new Dictionary<string, string>();
            if (Directory.Exists(s_root))
            {
                foreach (string file in Directory.EnumerateFiles(s_root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string ext = Path.GetExtension(file).ToLowerInvariant();
                    if (ext == ".cs" || ext == ".meta")
                    {
                        continue;
                    }
                    string key = Path.GetRelativePath(s_root, file).Replace('\\', '/');
                    key = key.Substring(0, key.Length - ext.Length);
                    if (!s_index.ContainsKey(key))
                    {
                        s_index.Add(key, file);
                    }
                }
            }
            return s_index;
        }

        static Object LoadFile(string i_path, string i_file)
        {
            string ext = Path.GetExtension(i_file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(i_file);
            if (TEXT_EXTENSIONS.Contains(ext))
            {
                byte[] bytes = File.ReadAllBytes(i_file);
                return new TextAsset { m_name = name, m_bytes = bytes, m_text = new UTF8Encoding(false).GetString(bytes) };
            }
            if (SOUND_EXTENSIONS.Contains(ext))
            {
                // The clip has no samples and a length of zero, so it plays for no time unless it
                // loops; Unity decodes the audio and sets its length.
                return new AudioClip { m_name = name };
            }
            // Prefabs are read as JSON here, not as Unity's YAML serialization, so a prefab saved
            // by the Unity editor fails to parse.
            if (ext == ".prefab")
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(i_file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    return new PrefabBuilder(i_path).Build(doc.RootElement, name);
                }
            }
            return null;
        }

        internal static Type FindType(string i_name)
        {
            if (s_types.TryGetValue(i_name, out Type cached))
            {
                return cached;
            }
            Type found = null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = assembly.GetType(i_name, false) ?? assembly.GetType("UnityEngine." + i_name, false);
                if (found != null && assembly.GetName().Name != "Game.Tests")
                {
                    break;
                }
            }
            if (found == null)
            {
                // An unknown type stops the whole load with an exception, where Unity keeps the
                // object with a missing-script component and logs a warning.
                throw new InvalidDataException("Unknown component type in prefab: " + i_name);
            }
            s_types[i_name] = found;
            return found;
        }

        static bool IsGameComponent(Component i_component)
        {
            string assembly = i_component.GetType().Assembly.GetName().Name;
            return assembly != "UnityEngine" && assembly != "NGUI";
        }

        /// <summary>Builds one prefab (and the templates its fields hold) from its JSON.</summary>
        sealed class PrefabBuilder
        {
            readonly string m_path;
            readonly List<(object target, JsonElement json, GameObject root)> m_pending = new List<(object, JsonElement, GameObject)>();
            readonly HashSet<(object, string)> m_explicit = new HashSet<(object, string)>();
            readonly List<GameObject> m_roots = new List<GameObject>();

            internal PrefabBuilder(string i_path)
            {
                m_path = i_path;
            }

            internal GameObject Build(JsonElement i_json, string i_defaultName)
            {
                GameObject root = BuildTree(i_json, null, i_defaultName, null);
                for (int i = 0; i < m_pending.Count; ++i)
                {
                    var (target, json, owner) = m_pending[i];
                    Apply(target, json, owner);
                }
                foreach (var r in m_roots.ToArray())
                {
                    var all = new List<GameObject>();
                    Host.Gather(r, all);
                    foreach (var go in all)
                    {
                        foreach (var c in go.m_components)
                        {
                            Serialization.Normalize(c);
                        }
                    }
                }
                foreach (var r in m_roots.ToArray())
                {
                    FillPlaceholders(r, 0);
                }
                return root;
            }

            GameObject BuildTree(JsonElement i_json, Transform i_parent, string i_defaultName, GameObject i_root)
            {
                string name = i_json.TryGetProperty("name", out JsonElement n) ? n.GetString() : i_defaultName;
                var go = new GameObject(name, false);
                if (i_parent != null)
                {
                    go.m_transform.m_parent = i_parent;
                    i_parent.m_children.Add(go.m_transform);
                }
                else
                {
                    m_roots.Add(go);
                }
                GameObject root = i_root ?? go;
                if (i_json.TryGetProperty("active", out JsonElement active))
                {
                    go.m_activeSelf = active.GetBoolean();
                }
                if (i_json.TryGetProperty("layer", out JsonElement layer))
                {
                    go.layer = layer.GetInt32();
                }
                if (i_json.TryGetProperty("position", out JsonElement position))
                {
                    go.m_transform.m_localPosition = (Vector3)Convert(position, typeof(Vector3), root);
                }
                if (i_json.TryGetProperty("scale", out JsonElement scale))
                {
                    go.m_transform.m_localScale = (Vector3)Convert(scale, typeof(Vector3), root);
                }
                if (i_json.TryGetProperty("components", out JsonElement components))
                {
                    foreach (JsonElement c in components.EnumerateArray())
                    {
                        Type type = FindType(c.GetProperty("type").GetString());
                        Component component = type == typeof(Transform) ? go.m_transform : go.AddComponent(type);
                        m_pending.Add((component, c, root));
                    }
                }
                if (i_json.TryGetProperty("children", out JsonElement children))
                {
                    foreach (JsonElement child in children.EnumerateArray())
                    {
                        BuildTree(child, go.m_transform, "GameObject", root);
                    }
                }
                return go;
            }

            void Apply(object i_target, JsonElement i_json, GameObject i_root)
            {
                foreach (JsonProperty property in i_json.EnumerateObject())
                {
                    if (property.Name == "type")
                    {
                        continue;
                    }
                    Type type = i_target.GetType();
                    FieldInfo field = Serialization.FindField(type, property.Name);
                    if (field != null)
                    {
                        field.SetValue(i_target, Convert(property.Value, field.FieldType, i_root, field.GetValue(i_target)));
                        m_explicit.Add((i_target, field.Name));
                        continue;
                    }
                    PropertyInfo prop = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(i_target, Convert(property.Value, prop.PropertyType, i_root));
                        continue;
                    }
                    // A key that matches no field or writable property throws here; Unity silently
                    // drops serialized data for fields that no longer exist.
                    throw new InvalidDataException(m_path + ": " + type.Name + " has no field " + property.Name);
                }
            }

            object Convert(JsonElement i_json, Type i_type, GameObject i_root, object i_existing = null)
            {
                switch (i_json.ValueKind)
                {
                    case JsonValueKind.Null:
                        return null;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return i_json.GetBoolean();
                }
                if (i_type.IsEnum)
                {
                    return i_json.ValueKind == JsonValueKind.Number
                        ? Enum.ToObject(i_type, i_json.GetInt64())
                        : Enum.Parse(i_type, i_json.GetString());
                }
                if (i_type == typeof(string))
                {
                    return i_json.ValueKind == JsonValueKind.String ? i_json.GetString() : i_json.GetRawText();
                }
                if (i_type.IsPrimitive)
                {
                    return System.Convert.ChangeType(i_json.ValueKind == JsonValueKind.String ? i_json.GetString() : i_json.GetRawText(), i_type, CultureInfo.InvariantCulture);
                }
                if (i_type == typeof(Vector2) || i_type == typeof(Vector3) || i_type == typeof(Vector4) || i_type == typeof(Color)
                    || i_type == typeof(Quaternion) || i_type == typeof(Rect))
                {
                    float[] v = i_json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                    float At(int i, float d) => i < v.Length ? v[i] : d;
                    if (i_type == typeof(Vector2)) { return new Vector2(At(0, 0), At(1, 0)); }
                    if (i_type == typeof(Vector3)) { return new Vector3(At(0, 0), At(1, 0), At(2, 0)); }
                    if (i_type == typeof(Vector4)) { return new Vector4(At(0, 0), At(1, 0), At(2, 0), At(3, 0)); }
                    if (i_type == typeof(Color)) { return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1)); }
                    // Rotations are written as three Euler angles here, where Unity stores the
                    // four quaternion components.
                    if (i_type == typeof(Quaternion)) { return Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0)); }
                    return new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                }
                if (i_type == typeof(AnimationCurve))
                {
                    var keys = i_json.EnumerateArray().Select(k =>
                    {
                        float[] f = k.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                        return new Keyframe(f[0], f[1], f.Length > 2 ? f[2] : 0, f.Length > 3 ? f[3] : 0);
                    }).ToArray();
                    return new AnimationCurve(keys);
                }
                if (i_type.IsArray || Serialization.IsList(i_type))
                {
                    Type element = i_type.IsArray ? i_type.GetElementType() : i_type.GetGenericArguments()[0];
                    var items = i_json.EnumerateArray().Select(e => Convert(e, element, i_root)).ToList();
                    if (i_type.IsArray)
                    {
                        var array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; ++i) { array.SetValue(items[i], i); }
                        return array;
                    }
                    var list = (IList)Activator.CreateInstance(i_type);
                    foreach (var item in items) { list.Add(item); }
                    return list;
                }
                if (typeof(Object).IsAssignableFrom(i_type))
                {
                    return ConvertObject(i_json, i_type, i_root);
                }
                if (i_json.ValueKind == JsonValueKind.Object)
                {
                    object value = i_existing ?? Serialization.Create(i_type);
                    Apply(value, i_json, i_root);
                    return value;
                }
                throw new InvalidDataException(m_path + ": cannot read " + i_json.GetRawText() + " as " + i_type.Name);
            }

            object ConvertObject(JsonElement i_json, Type i_type, GameObject i_root)
            {
                if (typeof(ScriptableObject).IsAssignableFrom(i_type) && i_json.ValueKind == JsonValueKind.Object)
                {
                    var asset = (Object)Serialization.Create(i_type);
                    Apply(asset, i_json, i_root);
                    Serialization.Normalize(asset);
                    return asset;
                }
                GameObject go;
                if (i_json.ValueKind == JsonValueKind.Object)
                {
                    // a template outside the scene, built from the object written in place
                    go = BuildTree(i_json, null, i_type.Name, null);
                }
                else
                {
                    string reference = i_json.GetString();
                    // Unity links objects by file and local IDs; here, @ loads another resource
                    // through Load, and # walks child names down from the prefab root, taking the
                    // first match at each step.
                    if (reference.StartsWith("@", StringComparison.Ordinal))
                    {
                        Object loaded = Load(reference.Substring(1));
                        go = loaded as GameObject;
                        if (go == null)
                        {
                            return loaded;
                        }
                    }
                    else if (reference.StartsWith("#", StringComparison.Ordinal))
                    {
                        go = Find(i_root, reference.Substring(1));
                    }
                    else
                    {
                        throw new InvalidDataException(m_path + ": a reference starts with # or @: " + reference);
                    }
                }
                if (i_type == typeof(GameObject) || i_type == typeof(Object))
                {
                    return go;
                }
                Component component = go.GetComponent(i_type);
                if (component == null)
                {
                    throw new InvalidDataException(m_path + ": " + go.name + " has no " + i_type.Name);
                }
                return component;
            }

            GameObject Find(GameObject i_root, string i_path)
            {
                Transform t = i_root.m_transform;
                foreach (string part in i_path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    t = t.m_children.FirstOrDefault(c => c.m_gameObject.m_name == part)
                        ?? throw new InvalidDataException(m_path + ": no object #" + i_path);
                }
                return t.m_gameObject;
            }

            /// <summary>Object fields of game components still empty get a blank child (a template for *Prefab fields).</summary>
            void FillPlaceholders(GameObject i_root, int i_depth)
            {
                // Recursion stops past depth 4, so placeholders nest at most five deep: the pass
                // on the prefab is depth 0, and each holder's own pass is one deeper.
                if (i_depth > MAX_PLACEHOLDER_DEPTH)
                {
                    return;
                }
                var all = new List<GameObject>();
                Host.Gather(i_root, all);
                foreach (var go in all)
                {
                    foreach (var component in go.m_components.ToArray())
                    {
                        if (!IsGameComponent(component))
                        {
                            continue;
                        }
                        foreach (var field in Serialization.SerializedFields(component.GetType()))
                        {
                            Type type = field.FieldType;
                            bool isObject = type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract);
                            // Unity leaves an unassigned object field null, but here it gets a
                            // fresh blank holder unless the prefab set that field, even to null,
                            // as m_explicit records; a field named with Prefab gets a holder
                            // outside the scene, and any other field gets a child of the object.
                            if (!isObject || field.GetValue(component) != null || m_explicit.Contains((component, field.Name)))
                            {
                                continue;
                            }
                            bool template = field.Name.Contains("Prefab");
                            var holder = new GameObject(field.Name, false);
                            if (!template)
                            {
                                holder.m_transform.m_parent = go.m_transform;
                                go.m_transform.m_children.Add(holder.m_transform);
                            }
                            object value = holder;
                            if (type != typeof(GameObject))
                            {
                                value = type == typeof(Transform) ? holder.m_transform : holder.AddComponent(type);
                            }
                            field.SetValue(component, value);
                            FillPlaceholders(holder, i_depth + 1);
                        }
                    }
                }
            }
        }
    }
}
