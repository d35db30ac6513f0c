/*
 * Newtonsoft.Json wrapper with shared settings. Parsing returns default on null, empty or invalid
 * input, logging a warning for invalid JSON instead of throwing; cloning round-trips through a
 * JSON string. Type names default on, and a custom resolver drops delegates and read-only struct
 * properties.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Framework.Data
{
    public static class JSONParser
    {
        private static readonly IContractResolver Resolver = new DataContractResolver();

        public static T FromJsonString<T>(string json, bool typeNames = true)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            try
            {
                // Failure yields default(T) too, so a caller sees the same result for bad JSON as
                // for an empty string.
                return JsonConvert.DeserializeObject<T>(json, GetSettings(typeNames, true));
            }
            catch (Exception e)
            {
                Debug.LogWarning("[JSONParser] " + typeof(T).Name + ": " + e.Message);
                return default;
            }
        }

        /// <summary>
        /// With typeNames, TypeNameHandling.Auto writes $type only where the runtime type differs
        /// from the declared one; includeNulls false omits null members.
        /// </summary>
        public static string ToJsonString(this object obj, bool typeNames = true, bool prettyPrint = false, bool includeNulls = true)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, GetSettings(typeNames, includeNulls));
        }

        public static T Clone<T>(T obj)
        {
            // Deep copy with type names on both ends, so polymorphic members keep their runtime
            // types; a failed parse returns default.
            return FromJsonString<T>(ToJsonString(obj));
        }

        public static object Clone(object obj, Type type)
        {
            // Unlike Clone<T>, parse errors here are not caught and reach the caller.
            return JsonConvert.DeserializeObject(ToJsonString(obj), type, GetSettings(true, true));
        }

        private static JsonSerializerSettings GetSettings(bool typeNames, bool includeNulls)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = Resolver,
                TypeNameHandling = typeNames ? TypeNameHandling.Auto : TypeNameHandling.None,
                NullValueHandling = includeNulls ? NullValueHandling.Include : NullValueHandling.Ignore
            };
        }

        // Delegates (model events, callbacks) are not data; nor are the computed properties of structs (Vector2.normalized).
        private class DataContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Only non-writable properties declared on value types are dropped; read-only
                // class properties are still written out.
                if (typeof(Delegate).IsAssignableFrom(property.PropertyType) || (member is PropertyInfo && !property.Writable && member.DeclaringType.IsValueType))
                {
                    property.Ignored = true;
                }

                return property;
            }
        }
    }
}
