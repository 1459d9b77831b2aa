// Stand-in for the Play Games plugin's helper library (vendor SDK): object logging as JSON.
using System.Text.Json;

namespace P31RestKit
{
    public static class Json
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string encode(object obj)
        {
            return JsonSerializer.Serialize(obj, options);
        }
    }
}

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            UnityEngine.Debug.Log(P31RestKit.Json.encode(obj));
        }
    }
}
