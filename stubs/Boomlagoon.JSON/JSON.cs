// Replacement for Boomlagoon.JSON (a small JSON object model): JSONObject, JSONArray and JSONValue
// with the members the game calls. Parsing and writing are handed on to Newtonsoft.Json; each
// object wraps a Newtonsoft token, so changes through any wrapper are seen by all.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
    /// <summary>One JSON value: a string, number, boolean, object, array or null.</summary>
    public class JSONValue
    {
        internal readonly JToken m_Token;

        JSONValue(JToken token)
        {
            m_Token = token ?? JValue.CreateNull();
        }

        public JSONValue(string str) : this(str == null ? JValue.CreateNull() : new JValue(str))
        {
        }

        public JSONValue(double number) : this(new JValue(number))
        {
        }

        internal static JSONValue Wrap(JToken token)
        {
            return new JSONValue(token);
        }

        /// <summary>The string, or null when the value is not a string.</summary>
        public string Str
        {
            get { return m_Token.Type == JTokenType.String ? (string)m_Token : null; }
        }

        /// <summary>The number, or 0 when the value is not a number.</summary>
        public double Number
        {
            get
            {
                if (m_Token.Type == JTokenType.Float || m_Token.Type == JTokenType.Integer)
                {
                    return (double)m_Token;
                }
                return 0;
            }
        }

        /// <summary>The object, or null when the value is not an object.</summary>
        public JSONObject Obj
        {
            get { return m_Token is JObject o ? new JSONObject(o) : null; }
        }

        /// <summary>The array, or null when the value is not an array.</summary>
        public JSONArray Array
        {
            get { return m_Token is JArray a ? new JSONArray(a) : null; }
        }

        public static implicit operator JSONValue(string str)
        {
            return new JSONValue(str);
        }

        public static implicit operator JSONValue(double number)
        {
            return new JSONValue(number);
        }

        public static implicit operator JSONValue(bool boolean)
        {
            return new JSONValue(new JValue(boolean));
        }

        public static implicit operator JSONValue(JSONObject obj)
        {
            return new JSONValue(obj == null ? null : obj.m_Object);
        }

        public static implicit operator JSONValue(JSONArray array)
        {
            return new JSONValue(array == null ? null : array.m_Array);
        }

        public override string ToString()
        {
            return m_Token.ToString(Formatting.None);
        }
    }

    /// <summary>A JSON object: keys in the order they were added, each with one value.</summary>
    public class JSONObject
    {
        internal readonly JObject m_Object;

        public JSONObject()
        {
            m_Object = new JObject();
        }

        internal JSONObject(JObject obj)
        {
            m_Object = obj;
        }

        /// <summary>The object written in text, or null when the text is empty, not JSON or not an object.</summary>
        public static JSONObject Parse(string text)
        {
            JObject obj = JsonText.Read(text) as JObject;
            return obj == null ? null : new JSONObject(obj);
        }

        /// <summary>Sets key to value; a key added again takes the new value.</summary>
        public void Add(string key, JSONValue value)
        {
            m_Object[key] = value == null ? JValue.CreateNull() : value.m_Token;
        }

        public bool ContainsKey(string key)
        {
            return m_Object.ContainsKey(key);
        }

        /// <summary>The value under key, or null when the key is missing.</summary>
        public JSONValue GetValue(string key)
        {
            JToken token;
            return m_Object.TryGetValue(key, out token) ? JSONValue.Wrap(token) : null;
        }

        public JSONValue this[string key]
        {
            get { return GetValue(key); }
        }

        /// <summary>The string under key; an empty string when the key is missing or holds no string.</summary>
        public string GetString(string key)
        {
            JSONValue value = GetValue(key);
            return value == null || value.Str == null ? string.Empty : value.Str;
        }

        /// <summary>The number under key; 0 when the key is missing or holds no number.</summary>
        public double GetNumber(string key)
        {
            JSONValue value = GetValue(key);
            return value == null ? 0 : value.Number;
        }

        /// <summary>The boolean under key; false when the key is missing or holds no boolean.</summary>
        public bool GetBoolean(string key)
        {
            JToken token;
            return m_Object.TryGetValue(key, out token) && token.Type == JTokenType.Boolean && (bool)token;
        }

        /// <summary>The object under key, or null.</summary>
        public JSONObject GetObject(string key)
        {
            JSONValue value = GetValue(key);
            return value == null ? null : value.Obj;
        }

        /// <summary>The array under key, or null.</summary>
        public JSONArray GetArray(string key)
        {
            JSONValue value = GetValue(key);
            return value == null ? null : value.Array;
        }

        /// <summary>The object as compact JSON text.</summary>
        public override string ToString()
        {
            return m_Object.ToString(Formatting.None);
        }
    }

    /// <summary>A JSON array of values.</summary>
    public class JSONArray : IEnumerable<JSONValue>
    {
        internal readonly JArray m_Array;

        public JSONArray()
        {
            m_Array = new JArray();
        }

        internal JSONArray(JArray array)
        {
            m_Array = array;
        }

        /// <summary>The array written in text, or null when the text is empty, not JSON or not an array.</summary>
        public static JSONArray Parse(string text)
        {
            JArray array = JsonText.Read(text) as JArray;
            return array == null ? null : new JSONArray(array);
        }

        public void Add(JSONValue value)
        {
            m_Array.Add(value == null ? JValue.CreateNull() : value.m_Token);
        }

        public int Length
        {
            get { return m_Array.Count; }
        }

        public JSONValue this[int index]
        {
            get { return JSONValue.Wrap(m_Array[index]); }
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            foreach (JToken token in m_Array)
            {
                yield return JSONValue.Wrap(token);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The array as compact JSON text.</summary>
        public override string ToString()
        {
            return m_Array.ToString(Formatting.None);
        }
    }

    static class JsonText
    {
        /// <summary>Reads one JSON document; null when the text is empty or not valid JSON.</summary>
        public static JToken Read(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
                {
                    // Strings stay strings (no dates) and numbers with a fraction are doubles.
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    JToken token = JToken.ReadFrom(reader);
                    // Anything but whitespace after the value makes the text invalid.
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            return null;
                        }
                    }
                    return token;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
