using Avalonia.Controls;

namespace Pelberia.Controls
{
    /// <summary>
    /// A control whose items are shown and searched through a member selector (TextSearch reads it).
    /// </summary>
    public interface ISupportMemberSelector
    {
        IMemberSelector MemberSelector { get; }
    }
}
