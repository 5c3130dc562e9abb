/*
 * Platform service contract returning a base URL string, taking no arguments.
 */
namespace ApplicationInterfaces.DependencyServices
{
    public interface IBaseUrl
    {
        string GetBaseUrl();
    }
}
