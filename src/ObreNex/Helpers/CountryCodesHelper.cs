/*
 * Reads the embedded CountryCodes.json resource from the assembly that holds CountryCodesViewModel
 * and turns each element of its top-level JSON array into a CountryCodeDto with name, code and
 * dial code. When the resource is not found it returns null rather than an empty list, so callers
 * must check for null.
 */
using ObreNex.ViewModels.Generic.UserRegistration;
using ObreNex.ViewModels.ViewDTO;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ObreNex.Helpers
{
    public static class CountryCodesHelper
    {
        public static List<CountryCodeDto> GetCountryCodeData()
        {
            var assembly = typeof(CountryCodesViewModel).GetTypeInfo().Assembly;
            // The name has to match the embedded resource's full manifest name exactly. A mismatch
            // gives a null stream, not an exception, which leads to the null return below.
            var stream = assembly.GetManifestResourceStream($"ObreNex.Assets.Data.CountryCodes.json");
            if (stream != null)
            {
                var countryCodesList = new List<CountryCodeDto>();
                using (var reader = new StreamReader(stream))
                {
                    string text = reader.ReadToEnd();
                    JArray countryCodes = JArray.Parse(text);
                    foreach (JToken item in countryCodes)
                    {
                        // Each element must have name, code and dial_code. A missing key makes the
                        // indexer return null, and ToString then throws.
                        countryCodesList.Add(new CountryCodeDto
                        {
                            Country = item["name"].ToString(),
                            Code = item["code"].ToString(),
                            DialCode = item["dial_code"].ToString()
                        });
                    }
                }
                return countryCodesList;
            }

            return null;
        }
    }
}
