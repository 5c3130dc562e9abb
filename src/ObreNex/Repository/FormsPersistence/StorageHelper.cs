using System;
using Newtonsoft.Json;

namespace ObreNex.Repository.FormsPersistence
{
    /// <summary>
    /// Storage helper.
    /// </summary>
    public static class StorageHelper
    {
        /// <summary>
        /// Serializes to json.
        /// </summary>
        /// <returns>The to json.</returns>
        /// <param name="obj">Object.</param>
        public static string SerializeToJson(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch (Exception)
            {
                // Any serialization error yields an empty string instead of an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// Deserializes from json.
        /// </summary>
        /// <returns>The from json.</returns>
        /// <param name="jsonObj">Json object.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T DeserializeFromJson<T>(string jsonObj)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(jsonObj);
            }
            catch (Exception)
            {
                // Malformed input yields default(T): null for reference types, zero or false for
                // value types, which cannot be told apart from a stored default.
                return default(T);
            }
        }
    }
}
