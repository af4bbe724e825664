/*
 * Disposable footer view model that exposes only the user name.
 */
using System;

namespace TelvaRia.Core.ViewModels.Footer;

public interface IFooterViewModel : IDisposable
{
    string Username { get; }
}
