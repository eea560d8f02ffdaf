// Replacement for Facebook.MiniJSON, the social SDK's JSON helper: Json.Deserialize gives plain
// Dictionary<string, object> / List<object> / string / long / double / bool / null trees, and
// Json.Serialize writes such trees back (the stand-in writes its answers with it). Both hand on
// to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>The value written in json, or null when json is empty or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            JToken token = Boomlagoon.JSON.JsonText.Read(json);
            return token == null ? null : ToPlain(token);
        }

        /// <summary>JSON text for a tree of dictionaries, lists, strings, numbers, booleans and nulls.</summary>
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }

        static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = ToPlain(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    // Whole numbers too big for a long come as doubles.
                    object value = ((JValue)token).Value;
                    return value is long ? value : (object)(double)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.String:
                    return (string)token;
                default:
                    return null;
            }
        }
    }
}
