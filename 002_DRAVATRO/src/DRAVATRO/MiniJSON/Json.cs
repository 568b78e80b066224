/*
 * JSON text to and from plain objects: an object becomes Dictionary<string, object>, an array
 * List<object>, an integer long, any other number double, and strings, true/false and null stay
 * as they are. Deserialize returns null when the text is not valid JSON. Serialize writes any
 * IDictionary as an object and any IList as an array, numbers as numbers, and every other value
 * (enums included) as the string of its ToString. Parsing and writing are done by Newtonsoft.Json.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DRAVATRO.MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Date-like strings stay strings.
        /// </summary>
        private static readonly JsonSerializerSettings m_Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static object Deserialize(string i_Json)
        {
            if (i_Json == null)
            {
                return null;
            }

            try
            {
                return ToPlain(JsonConvert.DeserializeObject<JToken>(i_Json, m_Settings));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object i_Object)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                WriteValue(writer, i_Object);
            }
            return text.ToString();
        }

        private static object ToPlain(JToken i_Token)
        {
            if (i_Token == null)
            {
                return null;
            }

            switch (i_Token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)i_Token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;

                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)i_Token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;

                default:
                    // Integer values are held as long, floats as double.
                    return ((JValue)i_Token).Value;
            }
        }

        private static void WriteValue(JsonWriter i_Writer, object i_Value)
        {
            if (i_Value == null)
            {
                i_Writer.WriteNull();
            }
            else if (i_Value is string)
            {
                i_Writer.WriteValue((string)i_Value);
            }
            else if (i_Value is bool)
            {
                i_Writer.WriteValue((bool)i_Value);
            }
            else if (i_Value is IList)
            {
                i_Writer.WriteStartArray();
                foreach (object item in (IList)i_Value)
                {
                    WriteValue(i_Writer, item);
                }
                i_Writer.WriteEndArray();
            }
            else if (i_Value is IDictionary)
            {
                i_Writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)i_Value)
                {
                    i_Writer.WritePropertyName(entry.Key.ToString());
                    WriteValue(i_Writer, entry.Value);
                }
                i_Writer.WriteEndObject();
            }
            else if ((i_Value.GetType().IsPrimitive && !(i_Value is char)) || i_Value is decimal)
            {
                i_Writer.WriteValue(i_Value);
            }
            else
            {
                i_Writer.WriteValue(i_Value.ToString());
            }
        }
    }
}
