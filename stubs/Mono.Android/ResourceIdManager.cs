// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager. On a phone it renumbers the resource ids of the
// Android libraries the app links; the console head links none, so the app's own ids stand as they are.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Does nothing here, unlike Mono.Android's.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
