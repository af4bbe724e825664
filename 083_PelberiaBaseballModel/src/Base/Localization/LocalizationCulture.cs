/*
 * Names the five culture strings the model supports. Each check compares one of these constants
 * with either a given culture name or, when none is given, the current UI culture name.
 * AvailableLanguages maps the Language enum to the same strings.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Pelberia.Baseball.Model.Base.Localization
{
    public static class LocalizationCulture
    {
        public const string English = "en-US";
        public const string Japanese = "ja-JP";
        public const string Spanish = "es-ES";
        public const string Korean = "ko-KR";
        public const string Chinese = "zh-Hant";

        /// <summary>
        /// A non-empty argument is compared by exact, case-sensitive ordinal match, and null or
        /// empty falls back to CultureInfo.CurrentUICulture. For example, IsEnglishUI("en-GB") is
        /// false even when the UI culture is en-US.
        /// </summary>
        public static bool IsEnglishUI(string cultureName = null)
        {
            if (!string.IsNullOrEmpty(cultureName)) return cultureName == English;
            return CultureInfo.CurrentUICulture.Name == English;
        }

        public static bool IsSpanishUI(string cultureName = null)
        {
            if (!string.IsNullOrEmpty(cultureName)) return cultureName == Spanish;
            return CultureInfo.CurrentUICulture.Name == Spanish;
        }

        public static bool IsChineseUI(string cultureName = null)
        {
            if (!string.IsNullOrEmpty(cultureName)) return cultureName == Chinese;
            return CultureInfo.CurrentUICulture.Name == Chinese;
        }

        public static bool IsJapaneseUI(string cultureName = null)
        {
            if (!string.IsNullOrEmpty(cultureName)) return cultureName == Japanese;
            return CultureInfo.CurrentUICulture.Name == Japanese;
        }

        public static bool IsKoreanUI(string cultureName = null)
        {
            if (!string.IsNullOrEmpty(cultureName)) return cultureName == Korean;
            return CultureInfo.CurrentUICulture.Name == Korean;
        }

        /// <summary>
        /// Holds one entry per constant, so each supported culture name can be reached from its
        /// Language value.
        /// </summary>
        public static readonly IReadOnlyDictionary<Language, string> AvailableLanguages
            = new Dictionary<Language, string>
            {
                [Language.en] = English,
                [Language.ja] = Japanese,
                [Language.es] = Spanish,
                [Language.ko] = Korean,
                [Language.zh] = Chinese,
            };
    }
}
