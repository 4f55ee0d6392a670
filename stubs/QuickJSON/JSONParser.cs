// Stand-in for QuickJSON's JSONParser: Newtonsoft.Json does the tokenizing and parsing.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuickJSON
{
    public static class JSONParser
    {
        public static JsonReader TokenizeJSON(string text)
        {
            return new JsonTextReader(new StringReader(text))
            {
                DateParseHandling = DateParseHandling.None
            };
        }

        public static JSONValue ParseJSON(JsonReader tokens)
        {
            using (tokens)
            {
                return new JSONValue(JToken.ReadFrom(tokens));
            }
        }
    }
}
