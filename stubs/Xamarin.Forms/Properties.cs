// Stand-in for Xamarin.Forms: the stand-ins built on it (Prism's navigation, the popup pages) reach the application's
// page stacks.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Prism")]
[assembly: InternalsVisibleTo("Rg.Plugins.Popup")]
