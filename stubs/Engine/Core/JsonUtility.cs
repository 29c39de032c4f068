// Stand-in for UnityEngine.JsonUtility: writes and reads the fields Unity serializes (public or [SerializeField],
// not [NonSerialized]): primitives, strings, enums (as numbers), arrays, List<T>, nested [Serializable] classes and
// structs, Unity math structs. No properties, no dictionaries. Numbers are written invariant-culture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || IsList(t)) return "{}";
            var sb = new StringBuilder();
            WriteObject(sb, obj, t, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (var doc = Parse(json))
            {
                // Top-level arrays are read into array or List types here. Unity's JsonUtility
                // rejects them, because it takes only an object at the root.
                if (doc.RootElement.ValueKind == JsonValueKind.Array && (type.IsArray || IsList(type)))
                    return ReadValue(doc.RootElement, type, null, 0);
                var obj = Create(type);
                if (doc.RootElement.ValueKind == JsonValueKind.Object) obj = ReadInto(doc.RootElement, obj, type, 0);
                return obj;
            }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (var doc = Parse(json))
                if (doc.RootElement.ValueKind == JsonValueKind.Object) ReadInto(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // ---------- type rules ----------
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsSimple(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;
        static bool IsCustom(Type t) =>
            !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !t.IsPointer && t != typeof(object) &&
            t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
        static bool IsElement(Type t) => IsSimple(t) || typeof(Object).IsAssignableFrom(t) || IsCustom(t);
        static bool IsFieldType(Type t)
        {
            if (IsElement(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return false;
        }
        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t == typeof(string)) return "";
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (var f in EngineLoop.SerializedFields(t))
            {
                if (typeof(Object).IsAssignableFrom(t) && f.DeclaringType.Assembly == typeof(JsonUtility).Assembly && !f.IsDefined(typeof(SerializeField), true)) continue;
                if (IsFieldType(f.FieldType)) yield return f;
            }
        }

        // ---------- writer ----------
        static void NewLine(StringBuilder sb, bool pretty, int indent) { if (pretty) { sb.Append('\n'); sb.Append(' ', indent * 4); } }
        static void WriteObject(StringBuilder sb, object obj, Type t, bool pretty, int indent, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(t))
            {
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, indent + 1, depth + 1);
            }
            if (!first) NewLine(sb, pretty, indent);
            sb.Append('}');
        }
        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int indent, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { WriteFloat(sb, (float)v); return; }
            if (t == typeof(double)) { WriteDouble(sb, (double)v); return; }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                sb.Append("{\"instanceID\":").Append(Object.IsNull((Object)v) ? 0 : ((Object)v).GetInstanceID()).Append('}');
                return;
            }
            if (t.IsArray || IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (var e in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, e, et, pretty, indent + 1, depth + 1);
                    }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (depth > MaxDepth) { sb.Append("{}"); return; }
            if (v == null) v = Create(t);
            WriteObject(sb, v, t, pretty, indent, depth);
        }
        static void WriteFloat(StringBuilder sb, float f)
        {
            if (float.IsNaN(f)) sb.Append("NaN");
            else if (float.IsPositiveInfinity(f)) sb.Append("Infinity");
            else if (float.IsNegativeInfinity(f)) sb.Append("-Infinity");
            else sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
        }
        static void WriteDouble(StringBuilder sb, double d)
        {
            if (double.IsNaN(d)) sb.Append("NaN");
            else if (double.IsPositiveInfinity(d)) sb.Append("Infinity");
            else if (double.IsNegativeInfinity(d)) sb.Append("-Infinity");
            else sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
        }
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---------- reader ----------
        static object ReadInto(JsonElement el, object obj, Type t, int depth)
        {
            foreach (var f in Fields(t))
            {
                if (!el.TryGetProperty(f.Name, out var v)) continue;
                if (v.ValueKind == JsonValueKind.Null) continue;
                try
                {
                    var cur = f.GetValue(obj);
                    var nv = ReadValue(v, f.FieldType, cur, depth + 1);
                    if (nv != null || !f.FieldType.IsValueType) f.SetValue(obj, nv);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is InvalidOperationException) { }
            }
            return obj;
        }
        static object ReadValue(JsonElement v, Type t, object current, int depth)
        {
            if (t == typeof(string))
            {
                switch (v.ValueKind)
                {
                    case JsonValueKind.String: return v.GetString();
                    case JsonValueKind.Number: return v.GetRawText();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    default: return current;
                }
            }
            if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True) return true;
                if (v.ValueKind == JsonValueKind.False) return false;
                if (v.ValueKind == JsonValueKind.Number) return v.GetDouble() != 0;
                if (v.ValueKind == JsonValueKind.String) return bool.TryParse(v.GetString(), out var b) ? b : current;
                return current;
            }
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, (long)Num(v));
                if (v.ValueKind == JsonValueKind.String)
                {
                    var s = v.GetString();
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return Enum.ToObject(t, l);
                    try { return Enum.Parse(t, s, true); } catch (ArgumentException) { return current; }
                }
                return current;
            }
            if (t.IsPrimitive)
            {
                double d;
                if (v.ValueKind == JsonValueKind.Number) d = Num(v);
                else if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
                else if (v.ValueKind == JsonValueKind.True) d = 1;
                else if (v.ValueKind == JsonValueKind.False) d = 0;
                else return current;
                if (t == typeof(float)) return (float)d;
                if (t == typeof(double)) return d;
                if (t == typeof(long) && v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out var l)) return l;
                if (t == typeof(ulong) && v.ValueKind == JsonValueKind.Number && v.TryGetUInt64(out var ul)) return ul;
                if (t == typeof(char)) return (char)(int)d;
                return Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (t.IsArray || IsList(t))
            {
                if (v.ValueKind != JsonValueKind.Array) return current;
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var e in v.EnumerateArray()) items.Add(e.ValueKind == JsonValueKind.Null ? (et.IsValueType ? Activator.CreateInstance(et) : null) : ReadValue(e, et, IsElement(et) && !IsSimple(et) && !typeof(Object).IsAssignableFrom(et) ? Create(et) : Default(et), depth + 1));
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var i in items) list.Add(i);
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object || depth > MaxDepth) return current;
            var obj = Create(t);
            return ReadInto(v, obj, t, depth);
        }
        static object Default(Type t) => t == typeof(string) ? "" : t.IsValueType ? Activator.CreateInstance(t) : null;
        static double Num(JsonElement v)
        {
            if (v.TryGetDouble(out var d)) return d;
            return double.Parse(v.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
