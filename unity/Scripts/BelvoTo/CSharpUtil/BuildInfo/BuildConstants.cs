namespace BelvoTo.CSharpUtil.BuildInfo
{
    /// <summary>
    /// What the build machine stamps into a build: its counter and the commit it was built from.
    /// Empty in a build made without them, such as this one.
    /// </summary>
    public static class BuildConstants
    {
        public const string BuildCounter = "";
        public const string GitHashProject = "";
    }
}
