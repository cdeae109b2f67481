/*
 * Deep-copies an object by serializing it to JSON with Json.NET and deserializing it as T, so only
 * members that Json.NET serializes are carried over. ObjectCreationHandling.Replace makes
 * deserialization create new collections and objects instead of adding to ones the constructor
 * already filled, so lists are not doubled.
 */
using Newtonsoft.Json;

namespace Melletra.DotNetCore.Utility
{
    public static class ObjectCopier
    {
        public static T CloneJson<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source), settings);
        }
    }
}
