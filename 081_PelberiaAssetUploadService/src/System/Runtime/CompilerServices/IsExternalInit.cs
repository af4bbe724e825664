namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Container type.
    /// </summary>
    public class IsExternalInit
    {
    }
}
