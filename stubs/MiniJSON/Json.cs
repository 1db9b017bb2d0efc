// Stand-in for MiniJSON (MiniJSON.Json), not served here; the parsing is Newtonsoft.Json's. As MiniJSON gives them:
// objects as Dictionary<string, object>, arrays as List<object>, numbers as long or double, strings, bools, null;
// null for text that is not JSON.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON {
    public static class Json {
        public static object Deserialize(string json) {
            if (json == null) return null;
            try {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }) {
                    return Plain(JToken.ReadFrom(reader));
                }
            } catch (JsonReaderException) {
                return null;
            }
        }

        static object Plain(JToken t) {
            switch (t.Type) {
            case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
            case JTokenType.Array: return t.Select(Plain).ToList();
            case JTokenType.Integer: return t.Value<long>();
            case JTokenType.Float: return t.Value<double>();
            case JTokenType.Null: case JTokenType.Undefined: return null;
            default: return ((JValue)t).Value;
            }
        }
    }
}
