/*
 * Returns an EnvironmentDto for a string index, and a list of environment strings.
 */
namespace ApplicationInterfaces.Repositories
{
    using System.Collections.Generic;

    using ApplicationModels.StorageDto;

    public interface IEnvironmentStorage
    {
        EnvironmentDto Get(string index);

        List<string> EnvironmentList();
    }
}
