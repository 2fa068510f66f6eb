// Stand-in for the JSONObject library: a parsed JSON value (object keys and values, array items, number, string, bool), parsed by System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
    public List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();
    public string str;
    public double n;
    public float f;
    public long i;
    public bool b;

    public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement) { }

    JSONObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.Array:
                list.AddRange(e.EnumerateArray().Select(item => new JSONObject(item)));
                break;
            case JsonValueKind.String:
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                n = e.GetDouble();
                f = (float)n;
                i = e.TryGetInt64(out long whole) ? whole : (long)n;
                break;
            default:
                b = e.ValueKind == JsonValueKind.True;
                break;
        }
    }

    public JSONObject GetField(string key)
    {
        int index = keys.IndexOf(key);
        return index < 0 ? null : list[index];
    }
}
