// Stands in for Org.Json (Mono.Android): JSONObject over System.Text.Json.
using System.Text.Json;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly JsonElement root;
        public JSONObject(string json) { root = JsonDocument.Parse(json).RootElement.Clone(); }

        JsonElement? Find(string name) => root.ValueKind == JsonValueKind.Object && root.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null ? v : null;
        static string Text(JsonElement v) => v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();

        public string OptString(string name) => OptString(name, "");
        /// <summary>
        /// JSON null gives the fallback here, where Android's optString returns "null".
        /// </summary>
        public string OptString(string name, string fallback) => Find(name) is JsonElement v ? Text(v) : fallback;
        public override string ToString() => root.GetRawText();
    }
}
