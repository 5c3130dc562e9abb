/*
 * Builds the Xamarin.Forms styles and a small CSS string that give the app its branded look.
 * GetStyles first picks font face names, then returns a freshly built list of label, button and
 * entry styles. Each style carries a Class name, so once the styles are added to resources it
 * applies only to views whose StyleClass lists that name. Several setters read colour properties
 * declared elsewhere in this partial class, such as HeaderColor and BackgroundColor. GetCssStyle
 * stands apart from the list and returns a fixed stylesheet string.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        /// <summary>
        /// Every call constructs new Style, Setter and Trigger objects, so two calls never share
        /// instances, and a caller can add the result to a resource dictionary without touching
        /// earlier copies. The Class strings are the link to the views: renaming one here leaves
        /// any view that still names the old class unstyled by this list.
        /// </summary>
        public List<Style> GetStyles()
        {
            // https://developer.xamarin.com/guides/xamarin-forms/user-interface/introduction-to-xamarin-forms/

            string fontTypeFace = "Helvetica Neue";
            // Both the default and the iOS branch assign the same face name, so every platform
            // ends up with Helvetica Neue. This condition is the place to give iOS a different
            // family from the other platforms.
            if (Device.RuntimePlatform == Device.iOS)
                fontTypeFace = "Helvetica Neue";

            // Used by the three heading label styles, and it also resolves to Helvetica Neue
            // everywhere. The weight does not come from this name: only HeadingTextSetAccent adds
            // FontAttributes.Bold. HeadingText and HeadingTextAccent differ from NormalText only
            // in size (16 versus 14) and, for the accent one, HeaderColor text.
            string boldfontTypeFace = "Helvetica Neue";
            if (Device.RuntimePlatform == Device.iOS)
                boldfontTypeFace = "Helvetica Neue";

            // Values taken from properties, such as HeaderColor and BackgroundColor, are read once
            // while this list is built, so each setter keeps the colour the property returned at
            // that moment. The region directives only group entries and do not change the list.
            return new List<Style>
            {
                #region Label Styles

                new Style (typeof (Label)) {
                    // NormalText is the plain label baseline at size 14. The heading classes that
                    // follow each repeat their full setter list instead of using BasedOn, so a
                    // shared change such as a new size or family must be made in every style that
                    // should follow it.
                    Setters = {
                        new Setter { Property = Button.FontSizeProperty, Value = 14 },
                        new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Class = "NormalText"
                },

                new Style (typeof (Label)) {
                    Setters = {
                        new Setter { Property = Button.FontSizeProperty, Value = 16 },
                        new Setter { Property = Button.FontFamilyProperty, Value = boldfontTypeFace },
                    },
                    Class = "HeadingText"
                },

                new Style (typeof (Label)) {
                    Setters = {
                        new Setter { Property = Button.FontSizeProperty, Value = 16 },
                        new Setter { Property = Button.FontFamilyProperty, Value = boldfontTypeFace },
                        new Setter { Property = Label.TextColorProperty, Value = HeaderColor },
                    },
                    Class = "HeadingTextAccent"
                },

                new Style (typeof (Label)) {
                    Setters = {
                        new Setter { Property = Button.FontSizeProperty, Value = 16 },
                        new Setter { Property = Button.FontFamilyProperty, Value = boldfontTypeFace },
                        new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Label.TextColorProperty, Value = HeaderColor },
                    },
                    Class = "HeadingTextSetAccent"
                },

                #endregion

                #region Button Styles

                new Style (typeof (Button)) {
                    Setters = {
                        new Setter { Property = Button.BackgroundColorProperty, Value = Color.Black},
                        new Setter { Property = Button.FontSizeProperty, Value = 14 },
                        new Setter { Property = Button.TextColorProperty, Value = Color.White },
                        new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Button.BorderWidthProperty, Value = 2 },
                        new Setter { Property = Button.BorderColorProperty, Value = BackgroundColor },
                        new Setter { Property = Button.CornerRadiusProperty, Value = 4 },
                        new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Triggers = {
                        new Trigger(typeof(Button)) {
                            // Only AccentButton carries a trigger. While IsEnabled is false it
                            // overrides the base look with a white fill and HeaderColor text and
                            // border. When the button is enabled again, Xamarin.Forms removes the
                            // trigger's values and the base setters show through. The trigger
                            // repeats size, weight, corner radius and font with the base values,
                            // so changing one of them only in the base list does not change the
                            // disabled look. The enabled border uses BackgroundColor while the
                            // disabled border uses HeaderColor; both getters return the same hex.
                            Property = Button.IsEnabledProperty,
                            Value = false,
                            Setters = {
                                new Setter { Property = Button.BackgroundColorProperty, Value = Color.White},
                                new Setter { Property = Button.FontSizeProperty, Value = 14 },
                                new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                                new Setter { Property = Button.TextColorProperty, Value = HeaderColor },
                                new Setter { Property = Button.BorderWidthProperty, Value = 2 },
                                new Setter { Property = Button.BorderColorProperty, Value = HeaderColor },
                                new Setter { Property = Button.CornerRadiusProperty, Value = 4 },
                                new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                            }
                        }
                    },
                    Class = "AccentButton"
                },

                new Style (typeof (Button)) {
                    Setters = {
                        new Setter { Property = Button.BackgroundColorProperty, Value = Color.Black},
                        new Setter { Property = Button.FontSizeProperty, Value = 14 },
                        new Setter { Property = Button.TextColorProperty, Value = Color.White },
                        new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Button.BorderWidthProperty, Value = 2 },
                        new Setter { Property = Button.BorderColorProperty, Value = Color.White },
                        new Setter { Property = Button.CornerRadiusProperty, Value = 4 },
                        new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Class = "AccentButtonSuccess"
                },

                new Style (typeof (Button)) {
                    Setters = {
                        new Setter { Property = Button.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter { Property = Button.FontSizeProperty, Value = 14 },
                        new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Button.TextColorProperty, Value = Color.White },
                        new Setter { Property = Button.BorderWidthProperty, Value = 2 },
                        new Setter { Property = Button.BorderColorProperty, Value = Color.White },
                        new Setter { Property = Button.CornerRadiusProperty, Value = 4 },
                        new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Class = "GhostButton"
                },

                new Style (typeof (Button)) {
                    Setters = {
                        new Setter { Property = Button.BackgroundColorProperty, Value = Color.White},
                        new Setter { Property = Button.FontSizeProperty, Value = 14 },
                        new Setter { Property = Button.TextColorProperty, Value = BackgroundColor },
                        new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Button.CornerRadiusProperty, Value = 4 },
                        new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Class = "InvertedButton"
                },

                new Style (typeof (Button)) {
                    Setters = {
                        new Setter { Property = Button.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter { Property = Button.FontSizeProperty, Value = 14 },
                        new Setter { Property = Button.TextColorProperty, Value = Color.White },
                        new Setter { Property = Button.BorderColorProperty, Value = Color.Transparent },
                        new Setter { Property = Button.FontFamilyProperty, Value = fontTypeFace },
                        new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    },
                    Class = "LinkButton"
                },

                #endregion

                #region Entry Styles

                new Style (typeof (Entry)) {
                    Setters = {
                        new Setter { Property = Entry.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter { Property = Entry.FontSizeProperty, Value = 14 },
                        new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Entry.TextColorProperty, Value = Color.Black },
                        new Setter { Property = Entry.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Class = "EntryDefault"
                },

                new Style (typeof (Entry)) {
                    Setters = {
                        new Setter { Property = Entry.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter { Property = Entry.FontSizeProperty, Value = 14 },
                        new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold },
                        new Setter { Property = Entry.TextColorProperty, Value = Color.Black },
                        new Setter { Property = Entry.FontFamilyProperty, Value = fontTypeFace },
                    },
                    Class = "DefaultEntry"
                },

                #endregion
            };
        }

        /// <summary>
        /// Returns the same constant stylesheet on every call: a white body background, h1 at 14px
        /// in the brand hex colour written as a literal, and paragraph text colour #222. Because
        /// the hex is typed out here rather than read from HeaderColor, a change to the colour
        /// properties does not reach this CSS.
        /// </summary>
        public string GetCssStyle()
        {
            return " body {background-color: white;} h1{color: #CE0E2D; font-size:14px;}p{color: #222;} ";
        }
    }
}
