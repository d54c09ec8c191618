// Stands in for Org.Json (Mono.Android): JSONObject over System.Text.Json.
using System.Text.Json;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly JsonElement root;
        public JSONObject() : this("{}") { }
        public JSONObject(string json) { root = JsonDocument.Parse(json).RootElement.Clone(); }

        JsonElement? Find(string name) => root.ValueKind == JsonValueKind.Object && root.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null ? v : null;
        static string Text(JsonElement v) => v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();

        public bool Has(string name) => Find(name) != null;
        public bool IsNull(string name) => Find(name) == null;
        public string OptString(string name) => OptString(name, "");
        public string OptString(string name, string fallback) => Find(name) is JsonElement v ? Text(v) : fallback;
        public string GetString(string name) => Find(name) is JsonElement v ? Text(v) : throw new JSONException("No value for " + name);
        public int OptInt(string name, int fallback = 0) => Find(name) is JsonElement v && v.TryGetInt32(out int i) ? i : fallback;
        public int GetInt(string name) => Find(name) is JsonElement v && v.TryGetInt32(out int i) ? i : throw new JSONException("No int for " + name);
        public bool OptBoolean(string name, bool fallback = false) => Find(name) is JsonElement v && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : fallback;
        public JSONObject OptJSONObject(string name) => Find(name) is JsonElement v && v.ValueKind == JsonValueKind.Object ? new JSONObject(v.GetRawText()) : null;
        public JSONObject GetJSONObject(string name) => OptJSONObject(name) ?? throw new JSONException("No object for " + name);
        public override string ToString() => root.GetRawText();
    }

    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }
}
