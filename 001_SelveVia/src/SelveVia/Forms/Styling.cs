/*
 * Holds the app's palette and layout metrics. Most color properties are evaluated on every read,
 * picking a light or dark value from the app theme fetched from IAppOptionsManager each time.
 * Callers therefore see the current theme only when they read again, and controls that cache a
 * color at construction keep the old one. Radio button colors of the InputKit plugin are pushed
 * separately into its global settings.
 */
using SelveVia.Interfaces;
using Xamarin.Forms;
using SelveVia.Enums;
using Plugin.InputKit.Shared.Controls;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace SelveVia.Forms
{
    public static class Styling
    {
        /// <summary>
        /// Every theme-dependent property goes through this getter, so an IAppOptionsManager must
        /// be registered in the container before any of them is read.
        /// </summary>
        public static AppTheme CurrentAppTheme => Container.Get<IAppOptionsManager>().CurrentAppTheme;
        

        /// <summary>
        /// Color.FromHex accepts hex strings with or without the leading #, so both forms used here
        /// work.
        /// </summary>
        public static Color ButtonBackground => CurrentAppTheme == AppTheme.Light ? Color.FromHex("D6D7D7") : Color.FromHex("5A595B");
        public static Color ButtonForegroundColor => Color.White;
        public static Color ButtonTextColor => CurrentAppTheme == AppTheme.Light ? Color.Black : Color.White;
        public static Color DisabledButtonTextColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#707070") : Color.FromHex("#A9A9AA");
        public static Color SettingsButtonColor => Color.FromHex("#D9D9DA");
        /// <summary>
        /// FromRgb with integer arguments uses 0–255 channels, so (0, 80, 0) is a dark green for
        /// the dark theme and (80, 0, 0) below a dark red.
        /// </summary>
        public static Color AcceptButtonColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#5CB85C") : Color.FromRgb(0, 80, 0);
        public static Color RejectButtonColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#EC5E51") : Color.FromRgb(80, 0, 0);
        public static Color AcceptRejectButtonTextColor => CurrentAppTheme == AppTheme.Light ? Color.Black : Color.White;
        public static Color AdditionalSealsButtonColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#FCCD00") : Color.FromHex("#CC8000");
        public static Color AdditionalSealsButtonTextColor => Color.Black;

        public static Color EditableFieldLinkBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#a5ceff") : Color.FromHex("#445f7f");
        public static Color RequiredEditableFieldBorderColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#FFC900") : Color.Yellow;
        public static Color ErrorEditableFieldBorderColor => CurrentAppTheme == AppTheme.Light ? Color.Red : Color.DarkRed;

        public static Color DisabledEntryAndPickerTextColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#202020") : Color.FromHex("#303030");
        public static Color EnabledEntryAndPickerTextColor => CurrentAppTheme == AppTheme.Light ? Color.Black : Color.White;
        /// <summary>
        /// Disabled fields blend into the page by taking the current theme's page background.
        /// </summary>
        public static Color DisabledEntryAndPickerBackgroundColor => PageBackgroundColor;
        public static Color EnabledErrorEntryAndPickerBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#ff9a9a") : Color.FromHex("#792929");
        public static Color EnabledEntryAndPickerBackgroundColor
        {
            get
            {
                var device = Container.Get<IDevice>();
                // Android with a major version above 4 gets a transparent enabled background;
                // older Android and every other system get a light or dark gray.
                if (device.OperatingSystem == "Android" && device.OperatingSystemVersion.Major > 4)
                {
                    return Color.Transparent;
                }
                else
                {
                    return CurrentAppTheme == AppTheme.Light ? Color.FromHex("#BABABA") : Color.DimGray;
                }
            }
        }

        /// <summary>
        /// Same gray values as the non-transparent branch above, but with no device check, so they
        /// apply on any system.
        /// </summary>
        public static Color EnabledEntryAndPickerSamsungBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#BABABA") : Color.DimGray;
        public static Color EnabledEntryAndPickerPlaceholderColor => CurrentAppTheme == AppTheme.Light ? Color.Gray : Color.Gray;
        public static Color DisabledEntryAndPickerPlaceholderColor => CurrentAppTheme == AppTheme.Light ? Color.DarkGray : Color.Black;

        public static Color PageBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.GhostWhite :  Color.FromHex("#424146");
        /// <summary>
        /// Swaps the two page colors, giving the page background of the opposite theme.
        /// </summary>
        public static Color PageBackgroundColorInverted => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#424146") : Color.GhostWhite;

        public static Color LabelTextColor => CurrentAppTheme == AppTheme.Light ? Color.Black : Color.White;

        /// <summary>
        /// The reverse of LabelTextColor: white in the light theme, black in the dark.
        /// </summary>
        public static Color ListLabelTextColor => CurrentAppTheme == AppTheme.Light ? Color.White : Color.Black;

        public static Color WarningLabelTextColor => Color.Black;
        public static Color WarningLabelBackground => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#FFBE00") : Color.FromHex("#CC8000");

        public static Color SliderColor => Color.FromRgb(128, 203, 196);

        /// <summary>
        /// FromRgba with integer arguments takes 0–255 channels, so alpha 150 is about 150 / 255 ≈
        /// 59% opaque.
        /// </summary>
        public static Color StyledListCellBackground => CurrentAppTheme == AppTheme.Light ? Color.FromRgba(211,211,211,150) : Color.FromRgba(46, 46, 48, 150);

        public static Color ListLabelBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("D6D7D7") : Color.FromHex("#333333");
        public static Color ListDetailBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.Gray : Color.White;

        public static Color PrintBackgroundColor => Color.White;
        public static Color PrintTextColor => Color.Black;

        public static int HeaderFontSize => 24;
        public static int LargeFontSize => 18;

        public static Color FieldTextColor => Color.FromHex("#303030");
        public static Color FieldTextBackgroundColor => Color.FromHex("#D0D0D0");

        public static float LeftRightMargin => 18;
        public static float TopMargin => 10;
        public static float BottomMargin => 0;

        public static Color GaugerEntryColor => Color.FromHex("#8f5f00");

        public static int ListItemGridHeight => 55;

        public static Thickness ListItemGridPadding => new Thickness(6, 3);

        public static Color SubtitleTextColor => CurrentAppTheme == AppTheme.Light ? Color.White : Color.White;
        public static Color SubtitleOuterColor => CurrentAppTheme == AppTheme.Light ? Color.SlateGray : Color.FromHex("C7C7C7");

        public static Color SubtitleOuterColorEmmbeddedComment => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#E57D24") : Color.FromRgb(211, 210, 176);
        public static Color SubtitleInnerColorEmmbeddedComment => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#E57D24") : Color.FromRgb(67, 59, 28);

        public static Color SubtitleOuterColorWitnessComment => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#3F51B5") : Color.FromRgb(35, 35, 35);

        public static Color SubtitleOuterColorOtherComment => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#3F51B5") : Color.Gray;
        public static Color SubtitleInnerColorOtherComment => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#3F51B5") : Color.Black;

        public static Color SubtitleInnerColor => CurrentAppTheme == AppTheme.Light ? Color.SlateGray : Color.FromHex("242A2B");

        public static Color BswPercentageViewDiagramFillColor => Color.Black;
        public static Color BswPercentageViewDiagramFillBackgroundColor => CurrentAppTheme == AppTheme.Light ? Color.LightGray : Color.FromRgb(85, 85, 85);
        /// <summary>
        /// FromRgb with double arguments takes 0–1 channels, so (0.5, 0.5, 0.5) is a mid gray,
        /// unlike the integer calls elsewhere in this class.
        /// </summary>
        public static Color BswPercentageViewDiagramMarkerSmallColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#34495e") : Color.FromRgb(0.5, 0.5, 0.5);
        public static Color BswPercentageViewDiagramMarkerBigColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#34495e") : Color.White;

        public static int LabelAndEntryMarginSize => 1;

        public static Color SwitchToggledOffTrackColor => CurrentAppTheme == AppTheme.Light ? Color.Gray : Color.FromHex("#B9B9B9");
        public static Color SwitchToggledOnTrackColor => Color.FromHex("#7DC7C0");

        /// <summary>
        /// A static constructor runs once, before the first use of any Styling member, so the radio
        /// button settings get the colors of the theme current at that moment.
        /// </summary>
        static Styling()
        {
            PushColorsToOtherStylingClasses();
        }

        /// <summary>
        /// Later theme changes do not reach the radio buttons unless this is called again.
        /// </summary>
        public static void PushColorsToOtherStylingClasses()
        {
            // All four radio button colors take LabelTextColor, which is black in the light theme
            // and white in the dark.
            RadioButton.GlobalSetting.TextColor = LabelTextColor;
            RadioButton.GlobalSetting.BackgroundColor = LabelTextColor;
            RadioButton.GlobalSetting.Color = LabelTextColor;
            RadioButton.GlobalSetting.BorderColor = LabelTextColor;
            // The font size is fixed at 12 whatever the theme.
            RadioButton.GlobalSetting.FontSize = 12;
        }
        
        public static int VerticalCellPadding => 1;

        public static Color ErrorLabelTextColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#EC5E51") : Color.IndianRed;
        public static Color GroupBoxBorder => CurrentAppTheme == AppTheme.Light ? Color.FromHex("#C3C3C3") : Color.FromHex("#101010");

        public static Color IosSearchBarTextColor => Color.Black;
        public static Color IosSearchBarPlaceHolderColor => Color.Gray;

        public static Color HighlightColor => CurrentAppTheme == AppTheme.Light ? Color.Yellow : Color.FromHex("#686800");

        public static Color CollapsibleColor => CurrentAppTheme == AppTheme.Light ? Color.FromHex("D6D7D7") : Color.FromHex("#343338");
        public static Color CategoryBorderColor => CurrentAppTheme == AppTheme.Light ? Color.DarkGray : Color.FromHex("#343338");
    }
}
