// Stand-in for the JSONObject class bundled with the Unity socket.io client asset (global namespace):
// a JSON value tree with the members the game and the packet collect call. Numbers keep their integer or double value.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    public bool useInt;
    public bool b;

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            if (t == Type.OBJECT) keys = new List<string>();
        }
    }

    public static JSONObject Create()
    {
        return new JSONObject(Type.OBJECT);
    }

    // Parses JSON text; text that is not JSON gives a NULL object, as the asset does.
    public static JSONObject Create(string val)
    {
        if (val == null) return new JSONObject();
        int pos = 0;
        try
        {
            JSONObject obj = ParseValue(val, ref pos);
            SkipSpace(val, ref pos);
            if (pos == val.Length) return obj;
        }
        catch (System.FormatException) { }
        catch (System.ArgumentOutOfRangeException) { }
        catch (System.IndexOutOfRangeException) { }
        UnityEngine.Debug.LogWarning("improper JSON formatting:" + val);
        return new JSONObject();
    }

    public int Count { get { return list == null ? 0 : list.Count; } }

    public void AddField(string name, int val)
    {
        AddField(name, new JSONObject(Type.NUMBER) { n = val, i = val, useInt = true });
    }

    public void AddField(string name, string val)
    {
        AddField(name, new JSONObject(Type.STRING) { str = val });
    }

    public void AddField(string name, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys.Contains(name);
    }

    public JSONObject this[string name] { get { return GetField(name); } }

    public JSONObject this[int index] { get { return index >= 0 && index < Count ? list[index] : null; } }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                UnityEngine.JsonUtility.WriteString(sb, str ?? string.Empty);
                break;
            case Type.NUMBER:
                sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; ++k)
                {
                    if (k > 0) sb.Append(',');
                    UnityEngine.JsonUtility.WriteString(sb, keys[k]);
                    sb.Append(':');
                    list[k].Write(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; ++k)
                {
                    if (k > 0) sb.Append(',');
                    list[k].Write(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos])) ++pos;
    }

    private static JSONObject ParseValue(string s, ref int pos)
    {
        SkipSpace(s, ref pos);
        char c = s[pos];
        if (c == '{')
        {
            JSONObject obj = new JSONObject(Type.OBJECT);
            ++pos;
            SkipSpace(s, ref pos);
            if (s[pos] == '}') { ++pos; return obj; }
            while (true)
            {
                SkipSpace(s, ref pos);
                if (s[pos] != '"') throw new System.FormatException();
                string key = ParseString(s, ref pos);
                SkipSpace(s, ref pos);
                if (s[pos++] != ':') throw new System.FormatException();
                obj.keys.Add(key);
                obj.list.Add(ParseValue(s, ref pos));
                SkipSpace(s, ref pos);
                c = s[pos++];
                if (c == '}') return obj;
                if (c != ',') throw new System.FormatException();
            }
        }
        if (c == '[')
        {
            JSONObject arr = new JSONObject(Type.ARRAY);
            ++pos;
            SkipSpace(s, ref pos);
            if (s[pos] == ']') { ++pos; return arr; }
            while (true)
            {
                arr.list.Add(ParseValue(s, ref pos));
                SkipSpace(s, ref pos);
                c = s[pos++];
                if (c == ']') return arr;
                if (c != ',') throw new System.FormatException();
            }
        }
        if (c == '"') return new JSONObject(Type.STRING) { str = ParseString(s, ref pos) };
        if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0) { pos += 4; return new JSONObject(Type.BOOL) { b = true }; }
        if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0) { pos += 5; return new JSONObject(Type.BOOL) { b = false }; }
        if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0) { pos += 4; return new JSONObject(); }

        int start = pos;
        while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) ++pos;
        string num = s.Substring(start, pos - start);
        JSONObject number = new JSONObject(Type.NUMBER);
        long l;
        if (long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
        {
            number.i = l;
            number.n = l;
            number.useInt = true;
        }
        else
        {
            number.n = double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
            number.i = (long)number.n;
        }
        return number;
    }

    private static string ParseString(string s, ref int pos)
    {
        StringBuilder sb = new StringBuilder();
        ++pos;
        while (true)
        {
            char c = s[pos++];
            if (c == '"') return sb.ToString();
            if (c != '\\') { sb.Append(c); continue; }
            c = s[pos++];
            switch (c)
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u':
                    sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    pos += 4;
                    break;
                default: sb.Append(c); break;
            }
        }
    }
}
