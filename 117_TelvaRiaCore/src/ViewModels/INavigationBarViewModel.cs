/*
 * Holds the navigation bar state: settings and logout commands, flags for login and settings
 * availability, three app components, and a Navigate stream of string values.
 */
using System;
using System.Windows.Input;

namespace TelvaRia.Core.ViewModels;

public interface INavigationBarViewModel : IDisposable
{
    ICommand SettingsCommand { get; }
    ICommand LogoutCommand { get; }

    bool IsLoggedIn { get; }
    bool IsSettingsAvailable { get; }

    AppComponentViewModel MultigameComponent { get; }
    AppComponentViewModel AdvancedTaggingComponent { get; }
    AppComponentViewModel TestComponent { get; }

    IObservable<string> Navigate { get; }
}
