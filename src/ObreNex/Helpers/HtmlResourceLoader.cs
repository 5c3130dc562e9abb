using System.IO;
using System.Linq;
using System.Reflection;

namespace ObreNex.Helpers
{
    /// <summary>Reads an HTML text the app ships as an embedded resource (Assets/Html).</summary>
    public static class HtmlResourceLoader
    {
        public static string ReadResource(string fileName)
        {
            var assembly = typeof(HtmlResourceLoader).GetTypeInfo().Assembly;
            // Single throws unless exactly one resource name ends with "." + fileName, so the file
            // name must be unique among embedded resources.
            var name = assembly.GetManifestResourceNames().Single(n => n.EndsWith("." + fileName));
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
