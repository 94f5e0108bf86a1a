// Stand-in for JSONObject (the JSONObject library): a JSON value whose parsing and printing Newtonsoft.Json does.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>A JSON object or value; fields are read with <see cref="GetField"/> and its b, f, i, str.</summary>
public class JSONObject
{
    private readonly JToken _token;

    /// <summary>An empty object.</summary>
    public JSONObject()
    {
        _token = new JObject();
    }

    /// <summary>
    /// Parses the text. Empty or blank text, text that is not a JSON object and malformed text
    /// (which is logged) give an empty object.
    /// </summary>
    public JSONObject(string json)
    {
        _token = new JObject();
        if (string.IsNullOrWhiteSpace(json))
        {
            return;
        }
        try
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                if (JToken.ReadFrom(reader) is JObject parsed)
                {
                    _token = parsed;
                }
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: could not parse JSON, using an empty object: " + e.Message);
        }
    }

    private JSONObject(JToken token)
    {
        _token = token;
    }

    /// <summary>The value if it is a bool, else false.</summary>
    public bool b
    {
        get { return _token.Type == JTokenType.Boolean && (bool)_token; }
    }

    /// <summary>The value if it is a number, else 0.</summary>
    public float f
    {
        get { return IsNumber ? (float)_token : 0f; }
    }

    /// <summary>The value if it is a number (truncated to a whole number), else 0.</summary>
    public long i
    {
        get { return _token.Type == JTokenType.Integer ? (long)_token : IsNumber ? (long)(double)_token : 0L; }
    }

    /// <summary>The value if it is a string, else null.</summary>
    public string str
    {
        get { return _token.Type == JTokenType.String ? (string)_token : null; }
    }

    private bool IsNumber
    {
        get { return _token.Type == JTokenType.Integer || _token.Type == JTokenType.Float; }
    }

    public void AddField(string name, bool val)
    {
        Fields[name] = new JValue(val);
    }

    public void AddField(string name, float val)
    {
        Fields[name] = new JValue(val);
    }

    public void AddField(string name, int val)
    {
        Fields[name] = new JValue(val);
    }

    public void AddField(string name, string val)
    {
        Fields[name] = new JValue(val);
    }

    public bool HasField(string name)
    {
        return _token is JObject obj && obj.ContainsKey(name);
    }

    /// <summary>The field's value, or null when there is no such field.</summary>
    public JSONObject GetField(string name)
    {
        return _token is JObject obj && obj.TryGetValue(name, out JToken value) ? new JSONObject(value) : null;
    }

    /// <summary>The JSON text, indented when pretty; <c>new JSONObject(text)</c> reads it back.</summary>
    public string Print(bool pretty = false)
    {
        return _token.ToString(pretty ? Formatting.Indented : Formatting.None);
    }

    private JObject Fields
    {
        get { return (JObject)_token; }
    }
}
