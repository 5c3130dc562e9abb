/*
 * Data holder for one country's name, code and dial code, as filled by CountryCodesHelper.
 */
using Xamarin.Forms;

namespace ObreNex.ViewModels.ViewDTO
{
    public class CountryCodeDto
    {
        public string Country { get; set; }
        public string Code { get; set; }
        public string DialCode { get; set; }
    }
}
