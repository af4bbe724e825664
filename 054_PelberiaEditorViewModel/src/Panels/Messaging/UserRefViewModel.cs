/*
 * Wraps a user reference and exposes the display name and initials that views bind to.
 */
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Security;

namespace Pelberia.Editor.ViewModel.Panels.Messaging;

public class UserRefViewModel : ReactiveViewModel
{
    public UserRef User { get; }

    /// <summary>
    /// Shows "[unknown]" when User or its converted name is null.
    /// </summary>
    public string UserFullName => User?.ToUserFullName() ?? "[unknown]";
    public string UserInitials => User.ToInitials();

    public UserRefViewModel(UserRef user)
    {
        User = user;
    }
}
