/*
 * Loads the environment table once, in the constructor, and answers every lookup from memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ApplicationInterfaces.Repositories;
using ApplicationModels.StorageDto;
using ObreNex.Repository.FormsPersistence;

namespace ObreNex.Repository
{
    /// <summary>
    /// The server environments (Dev1, Dev2, Pilot, Staging, Main) the app can talk to, read from the embedded
    /// Environments.json.
    /// </summary>
    /// <seealso cref="ApplicationInterfaces.Repositories.IEnvironmentStorage" />
    public class EnvironmentStorage : IEnvironmentStorage
    {
        private const string ResourceName = "ObreNex.Repository.Environments.json";

        private readonly Dictionary<string, EnvironmentDto> _environments;

        public EnvironmentStorage()
        {
            // The resource name must match the embedded file's full name. If the stream is
            // missing, GetManifestResourceStream returns null and the StreamReader constructor
            // throws, so construction fails.
            using (var reader = new StreamReader(typeof(EnvironmentStorage).GetTypeInfo().Assembly.GetManifestResourceStream(ResourceName)))
            {
                _environments = StorageHelper.DeserializeFromJson<Dictionary<string, EnvironmentDto>>(reader.ReadToEnd());
            }
        }

        public EnvironmentDto Get(string index)
        {
            // An index that is not in the table throws KeyNotFoundException.
            return _environments[index];
        }

        public List<string> EnvironmentList()
        {
            return _environments.Keys.ToList();
        }
    }
}
