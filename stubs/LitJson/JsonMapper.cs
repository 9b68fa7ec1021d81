// Replacement for LitJson, written from the project's calls: hands on to System.Text.Json (public fields and properties).
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return obj == null ? "null" : JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }

        public static T ToObject<T>(string json)
        {
            // Bad JSON throws System.Text.Json's JsonException, not LitJson's.
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }
}
