/*
 * Exposes the current app user options.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Services.Interfaces;

public interface IOptionsProvider
{
    AppUserOptions Current { get; }
}
