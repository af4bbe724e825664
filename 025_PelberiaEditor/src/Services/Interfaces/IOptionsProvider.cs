using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Configuration.Defaults;

namespace Pelberia.Editor.Services.Interfaces;

public interface IOptionsProvider
{
    /// <summary>
    /// Current user options snapshot.
    /// </summary>
    AppUserOptions Current { get; }
}
