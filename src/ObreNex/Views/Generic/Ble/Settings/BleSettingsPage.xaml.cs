/*
 * Tabbed settings page that loads its XAML layout, then switches to its fourth tab whenever the
 * go-to-tools message is published.
 */
using System;
using ObreNex.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleSettingsPage : TabbedPage
    {
        public BleSettingsPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<object, string>(this, MessageCenterMessageNames.MESSAGE_GOTO_TOOLSPAGE,
                (obj, toolsType) =>
                {
                    // Index 3 is the fourth child page, so the XAML must declare at least four
                    // tabs.
                    CurrentPage = Children[3];
                });

        }
    }
}
