// Stand-in for the JSON object the Soomla store hands back from VirtualItem.toJSONObject: field
// lookup by name, the string value (str) and printing; it wraps a Newtonsoft.Json token.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Soomla
{
    public class JSONObject
    {
        readonly JToken m_Token;

        public JSONObject(JToken token)
        {
            m_Token = token;
        }

        /// <summary>The named field, or null when there is none.</summary>
        public JSONObject this[string key]
        {
            get
            {
                JObject obj = m_Token as JObject;
                JToken value;
                if (obj == null || !obj.TryGetValue(key, out value) || value.Type == JTokenType.Null) return null;
                return new JSONObject(value);
            }
        }

        /// <summary>The value as a string (for a string field, its text).</summary>
        public string str
        {
            get
            {
                JValue value = m_Token as JValue;
                if (value == null) return m_Token.ToString(Formatting.None);
                return value.Value == null ? null : (string)value;
            }
        }

        public string print(bool pretty)
        {
            return m_Token.ToString(pretty ? Formatting.Indented : Formatting.None);
        }

        public override string ToString()
        {
            return print(false);
        }
    }
}
