/*
 * Serializes any object to JSON text with Json.NET's default settings.
 */
using Newtonsoft.Json;

namespace taltevan
{
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
