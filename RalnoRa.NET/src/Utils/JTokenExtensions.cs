/*
 * Small JToken helpers that look values up by SelectToken path and compare them or fall back to a
 * default.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace RalnoRa.Utils
{
    public static class JTokenExtensions
    {
        public static bool Contains(this JToken expected, string key)
        {
            return (expected.SelectToken(key) != null);
        }
        public static bool AreSame<T>(this JToken expected, string expectedKey, T expectedValue)
        {
            bool ret = false;
            if (expected.Contains(expectedKey))
            {
                ret = object.Equals(expected.SelectToken(expectedKey).Value<T>(), expectedValue);
            }
            return ret;
        }

        public static bool ValueStartsWith(this JToken expected, string expectedKey, string expectedValue)
        {
            bool ret = false;
            if (expected.Contains(expectedKey))
            {
                // A null string value gives false; the prefix test ignores case under the
                // invariant culture.
                ret = expected.SelectToken(expectedKey).Value<string>()?.StartsWith(expectedValue, StringComparison.InvariantCultureIgnoreCase) == true;
            }
            return ret;
        }

        public static T GetValueOrDefault<T>(this JToken expected, object expectedKey, T defaultValue)
        {
            T value = expected.Value<T>(expectedKey);
            // Any result equal to default(T), such as null, 0 or false, yields defaultValue, so a
            // stored 0 with defaultValue 5 returns 5.
            if (value?.Equals(default(T)) != false)
            {
                return defaultValue;
            }
            return value;
        }

    }
}
