using Newtonsoft.Json;

namespace Melletra.DotNetCore.Rendering.Utility
{
    /// <summary>
    /// Deep copies via a JSON round trip, so only members Json.NET serializes are copied and the
    /// type must be deserializable.
    /// </summary>
    public static class ObjectCopier
    {
        /// <summary>
        /// Perform a deep Copy of the object.
        /// </summary>
        /// <typeparam name="T">The type of object being copied.</typeparam>
        /// <param name="source">The object instance to copy.</param>
        /// <returns>The copied object.</returns>
        public static T CloneJson<T>(this T source)
        {
            // Don't serialize a null object, simply return the default for that object
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            // Replace makes collections set by constructors get overwritten rather than appended
            // to, so the copy matches the source.
            JsonSerializerSettings deserializeSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

            // initialize inner objects individually
            // for example in default constructor some list property initialized with some values. but in 'source' these items are cleared 
            // - without ObjectCreationHandling.Replace default constructor values will be added to result
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source), deserializeSettings);
        }
    }
}
