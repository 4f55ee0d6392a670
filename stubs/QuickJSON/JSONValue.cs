// Stand-in for QuickJSON's JSONValue: a read-only view over a Newtonsoft.Json JToken.
using System;
using Newtonsoft.Json.Linq;

namespace QuickJSON
{
    public class JSONValue
    {
        private readonly JToken mToken;

        internal JSONValue(JToken token)
        {
            mToken = token;
        }

        public int Count
        {
            get
            {
                if (!(mToken is JArray array))
                {
                    throw new InvalidOperationException($"JSON {mToken.Type} is not an array");
                }
                return array.Count;
            }
        }

        public JSONValue this[int index]
        {
            get
            {
                if (!(mToken is JArray array))
                {
                    throw new InvalidOperationException($"JSON {mToken.Type} is not an array");
                }
                return new JSONValue(array[index]);
            }
        }

        public JSONValue this[string key]
        {
            get
            {
                if (!(mToken is JObject obj))
                {
                    throw new InvalidOperationException($"JSON {mToken.Type} is not an object");
                }
                return obj.TryGetValue(key, out var value) ? new JSONValue(value) : null;
            }
        }

        private bool IsNull => mToken.Type == JTokenType.Null;

        public string String => IsNull ? null : mToken.Value<string>();

        public bool Bool => !IsNull && mToken.Value<bool>();

        public int TryGetIntProperty(string key)
        {
            var value = this[key];
            return value == null || value.IsNull ? 0 : value.mToken.Value<int>();
        }

        public int? TryGetNullableIntProperty(string key, int? defaultValue = null)
        {
            var value = this[key];
            if (value == null)
            {
                return null;
            }
            return value.IsNull ? defaultValue : value.mToken.Value<int>();
        }

        public string TryGetStringProperty(string key, string defaultValue)
        {
            var value = this[key];
            return value == null || value.IsNull ? defaultValue : value.String;
        }
    }
}
