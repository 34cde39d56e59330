// Stand-in for the JSONObject library: a small JSON node class over System.Text.Json with the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject : IEnumerable
{
    private static readonly JsonSerializerOptions quoteOptions =
        new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private JsonValueKind kind = JsonValueKind.Null;
    private string stringValue;
    private double numberValue;
    private bool boolValue;
    private string rawNumber;
    private readonly List<string> keys = new List<string>();
    private readonly Dictionary<string, JSONObject> fields = new Dictionary<string, JSONObject>();

    public List<JSONObject> list = new List<JSONObject>();

    public JSONObject(string text)
    {
        if (string.IsNullOrEmpty(text)) return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
                Load(doc.RootElement);
        }
        catch (Exception)
        {
            kind = JsonValueKind.Null;
            keys.Clear();
            fields.Clear();
            list.Clear();
        }
    }

    private JSONObject(JsonElement element) { Load(element); }

    private void Load(JsonElement element)
    {
        kind = element.ValueKind;
        switch (kind)
        {
            case JsonValueKind.String:
                stringValue = element.GetString();
                break;
            case JsonValueKind.Number:
                numberValue = element.GetDouble();
                rawNumber = element.GetRawText();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                boolValue = kind == JsonValueKind.True;
                break;
            case JsonValueKind.Array:
                foreach (JsonElement item in element.EnumerateArray())
                    list.Add(new JSONObject(item));
                break;
            case JsonValueKind.Object:
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (!fields.ContainsKey(property.Name))
                        keys.Add(property.Name);
                    fields[property.Name] = new JSONObject(property.Value);
                }
                break;
            default:
                kind = JsonValueKind.Null;
                break;
        }
    }

    public bool IsString { get { return kind == JsonValueKind.String; } }
    public bool IsNumber { get { return kind == JsonValueKind.Number; } }
    public bool IsBool { get { return kind == JsonValueKind.True || kind == JsonValueKind.False; } }
    public bool IsNull { get { return kind == JsonValueKind.Null; } }
    public bool IsArray { get { return kind == JsonValueKind.Array; } }

    public string str { get { return stringValue; } }
    public float n { get { return (float)numberValue; } }
    public float f { get { return (float)numberValue; } }
    public long i { get { return (long)Math.Truncate(numberValue); } }
    public bool b { get { return boolValue; } }

    public JSONObject GetField(string name)
    {
        JSONObject child;
        if (kind == JsonValueKind.Object && name != null && fields.TryGetValue(name, out child))
            return child;
        return null;
    }

    public bool HasField(string name) { return GetField(name) != null; }

    /// <summary>
    /// For an object node this yields nothing, since its fields are kept apart from list. The
    /// JSONObject library keeps object values in list as well.
    /// </summary>
    public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        WriteJson(sb);
        return sb.ToString();
    }

    private void WriteJson(StringBuilder sb)
    {
        switch (kind)
        {
            case JsonValueKind.String: sb.Append(JsonSerializer.Serialize(stringValue, quoteOptions)); break;
            case JsonValueKind.Number: sb.Append(rawNumber); break;
            case JsonValueKind.True: sb.Append("true"); break;
            case JsonValueKind.False: sb.Append("false"); break;
            case JsonValueKind.Array:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    list[k].WriteJson(sb);
                }
                sb.Append(']');
                break;
            case JsonValueKind.Object:
                sb.Append('{');
                for (int k = 0; k < keys.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    sb.Append(JsonSerializer.Serialize(keys[k], quoteOptions)).Append(':');
                    fields[keys[k]].WriteJson(sb);
                }
                sb.Append('}');
                break;
            default: sb.Append("null"); break;
        }
    }
}
