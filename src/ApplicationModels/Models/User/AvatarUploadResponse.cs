/*
 * Response giving the URL of an uploaded avatar.
 */
namespace ApplicationModels.Models.User
{
    public class AvatarUploadResponse
    {
        public string url { get; set; }
    }
}
