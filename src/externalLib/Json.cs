/*
 * Thin wrappers over LitJson's JsonMapper: they parse text into a typed object or a JsonData tree,
 * and write any object back to text.
 */
using LitJson;

namespace externalLib
{
    /// <summary>
    ///     JSON reading and writing over LitJson.
    /// </summary>
    public static class Json
    {
        public static T ToObject<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }

        public static JsonData ToObject(string json)
        {
            return JsonMapper.ToObject(json);
        }

        public static string ToJson(object obj, bool prettyPrint = false, bool validate = true)
        {
            // Validate makes the writer check the structure as it writes. Pretty printing is off
            // by default.
            var writer = new JsonWriter { PrettyPrint = prettyPrint, Validate = validate };
            JsonMapper.ToJson(obj, writer);
            return writer.ToString();
        }
    }
}
