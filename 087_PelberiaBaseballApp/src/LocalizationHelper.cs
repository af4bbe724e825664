/*
 * Picks font families to match the current UI language and platform. SetFontFamily reads
 * CultureInfo.CurrentUICulture and sets a templated control's font on macOS or Windows.
 * GetFontFamilyByLanguageForTextBoxOnMacOS maps a culture name to a family name string for text
 * boxes, without checking the platform itself.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Pelberia.Baseball.Model.Base.Localization;
using System.Runtime.InteropServices;
namespace Pelberia.Baseball.App
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// Holds two comma-separated family names in one string, handed as is to FontFamily; each
        /// of the other fields names a single family.
        /// </summary>
        private static string _defaultFontFamily => "Segoe UI, Helvetica Neue";
        private static string _koreanFontFamilyForOsX => "Apple SD Gothic Neo";
        private static string _koreanFontFamilyForWindow => "Malgun Gothic";
        /// <summary>
        /// Same family as the Korean macOS one; SetFontFamily uses this for Japanese, while the
        /// text box method uses the Hiragino field instead.
        /// </summary>
        private static string _japaneseFontFamilyForOsX => "Apple SD Gothic Neo";
        private static string _japaneseFontFamilyForTextBoxOnMacOs => "Hiragino Sans";
        private static string _chineseFontFamilyForTextBoxOnMacOs => "PingFang SC";
        private static string _chineseFontFamilyForWindows => "SimSun";
        private static string _japaneseFontFamilyForWindows => "Yu Gothic UI";
        public static void SetFontFamily(TemplatedControl control)
        {
            // The culture checks below are separate ifs, so a name matching several of them keeps
            // the last match, and one matching none leaves the control's current font; on a
            // platform other than macOS or Windows nothing is set.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                var currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                if (LocalizationCulture.IsEnglishUI(currentCulture.Name) || LocalizationCulture.IsSpanishUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_defaultFontFamily);
                }

                if (LocalizationCulture.IsKoreanUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_koreanFontFamilyForOsX);
                }

                if (LocalizationCulture.IsJapaneseUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_japaneseFontFamilyForOsX);
                }

                if(LocalizationCulture.IsChineseUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_chineseFontFamilyForTextBoxOnMacOs);
                }
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                if (LocalizationCulture.IsEnglishUI(currentCulture.Name) || LocalizationCulture.IsSpanishUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_defaultFontFamily);
                }

                if (LocalizationCulture.IsKoreanUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_koreanFontFamilyForWindow);
                }

                if (LocalizationCulture.IsJapaneseUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_japaneseFontFamilyForWindows);
                }

                if(LocalizationCulture.IsChineseUI(currentCulture.Name))
                {
                    control.FontFamily = new FontFamily(_chineseFontFamilyForWindows);
                }
            }
        }

        public static string GetFontFamilyByLanguageForTextBoxOnMacOS(string languageStr = null)
        {
            // Null or empty falls back to the current UI culture's name, so callers can omit the
            // argument.
            if(string.IsNullOrEmpty(languageStr)) languageStr = System.Globalization.CultureInfo.CurrentUICulture.Name;

            // Matches exact, case-sensitive names: "ja-JP" gives "Hiragino Sans", while "ja" or
            // "zh-Hans" fall through to the default font string.
            switch (languageStr)
            {
                case "en-US":
                case "es-ES":
                    return _defaultFontFamily;

                case "ko-KR":
                    return _koreanFontFamilyForOsX;

                case "ja-JP":
                    return _japaneseFontFamilyForTextBoxOnMacOs;

                case "zh-Hant":
                    return _chineseFontFamilyForTextBoxOnMacOs;

                default:
                    return _defaultFontFamily;
            }
        }
    }
}
