/*
 * Software update advice, from none through recommended to required download.
 */
namespace ApplicationModels.Models.Device
{
    public enum SwUpdateAction
    {
        NoNewSw = 0,
        SwDownloadRecommended = 1,
        SwDownloadRequired = 2
    }
}
