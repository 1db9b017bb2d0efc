// Stand-in for JsonFx.Json.JsonReader (JsonFx v1, not served here), written from its callers in this project;
// the parsing is Newtonsoft.Json's. Objects come as Dictionary<string, object>, arrays as object[], scalars as
// string, bool, int/long or double; Deserialize<T> fills public fields; single-quoted JSON is accepted.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json {
    public class JsonReader {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
            DateParseHandling = DateParseHandling.None
        };

        public static object Deserialize(string value) {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(value))) {
                reader.DateParseHandling = DateParseHandling.None;
                return ToPlain(JToken.ReadFrom(reader));
            }
        }

        public static T Deserialize<T>(string value) {
            return JsonConvert.DeserializeObject<T>(value, Settings);
        }

        private static object ToPlain(JToken token) {
            switch (token.Type) {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties()) {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    List<object> items = new List<object>();
                    foreach (JToken item in (JArray)token) {
                        items.Add(ToPlain(item));
                    }
                    return items.ToArray();
                case JTokenType.Integer:
                    long number = token.Value<long>();
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
