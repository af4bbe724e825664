namespace BelvoTo.ContentSystem.PermissionSystem
{
    public static class TextUtil
    {
        /// <summary>The text cut to its first characters with "..." after, when it is longer, e.g. ("Harbor Works Hall", 6) gives "Harbor...".</summary>
        public static string StringWithMaxCharacters(string text, int maxCharacters)
        {
            if (text == null || text.Length <= maxCharacters)
            {
                return text;
            }
            return text.Substring(0, maxCharacters) + "...";
        }
    }
}
