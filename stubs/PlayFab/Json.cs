// Stand-in for PlayFab's bundled JsonFx serializer: reader, writer and attributes handed on to Newtonsoft.Json.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PlayFab.Json
{
    public class JsonFxResolver : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new JsonFxResolver() };

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            PropertyInfo prop = member as PropertyInfo;
            if (member.IsDefined(typeof(PlayFab.Serialization.JsonFx.JsonIgnoreAttribute), true) || (prop != null && !prop.CanWrite && !prop.DeclaringType.IsDefined(typeof(CompilerGeneratedAttribute), false)))
                p.Ignored = true;
            var name = member.GetCustomAttribute<PlayFab.Serialization.JsonFx.JsonNameAttribute>(true);
            if (name != null)
                p.PropertyName = name.Name;
            return p;
        }
    }
}

namespace PlayFab.Serialization.JsonFx
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonNameAttribute : Attribute
    {
        public string Name;
        public JsonNameAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value ?? "", PlayFab.Json.JsonFxResolver.Settings);
        }
    }

    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, PlayFab.Json.JsonFxResolver.Settings);
        }
    }
}
