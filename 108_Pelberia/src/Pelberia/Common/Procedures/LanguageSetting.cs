/*
 * Pairs a locale with a voice; ToString writes "Null" in place of either missing field, as in
 * "en,Null".
 */
using Newtonsoft.Json;


namespace Pelberia.Common.Procedures
{
    public class LanguageSetting
    {
        public string Locale;
        public string Voice;

        public override string ToString()
        {
            return $"{Locale ?? "Null"},{Voice ?? "Null"}";
        }
    }
}
