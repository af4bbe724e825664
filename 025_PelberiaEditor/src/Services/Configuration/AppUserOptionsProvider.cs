/*
 * Holds one AppUserOptions instance, created with the provider and never replaced.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Services.Configuration;

public class AppUserOptionsProvider : Interfaces.IOptionsProvider
{
    public AppUserOptions Current { get; } = new AppUserOptions();
}
