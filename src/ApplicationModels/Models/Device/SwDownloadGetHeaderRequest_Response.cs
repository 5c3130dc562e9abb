/*
 * Two types with no members; each serializes as an empty JSON object.
 */
namespace ApplicationModels.Models.Device
{
    public class SwDownloadGetHeaderRequest
    {
    }

    public class SwDownloadGetHeaderResponse
    {
    }
}
