/*
 * Converts objects to and from JSON text by handing them directly to LitJson's JsonMapper.
 */
using LitJson;

namespace HotFix
{
    /// <summary>
    /// JSON 序列化
    /// </summary>
    public static class JsonUtil
    {
        public static string ToJson(object obj)
        {
            return JsonMapper.ToJson(obj);
        }

        public static T FromJson<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }
    }
}
