/*
 * Shows the navigation bar view over a NavigationBarViewModel whose four services are all one
 * DispatchProxy fake. It signals sign-in through the fake's shared subject, then reads the bar's
 * radio buttons by caption and checks that ticking one sends its target on Navigate.
 */
using System.Reactive.Subjects;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using TelvaRia.App.Views;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.ViewModels;
using TelvaRia.Model;
using TelvaRia.Model.Services;

namespace Pelberia.Tests.TelvaRia;

public class NavigationLayoutTests
{
    // Signed-in user holding every access scope (a bool answers true); every other member answers its default.
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Static, so every proxy made by Make shares it, and one OnNext reaches whichever service
        /// exposes LoggedIn. It also stays alive across tests.
        /// </summary>
        public static readonly Subject<User> LoggedIn = new();

        /// <summary>
        /// Answers are chosen by the method's name, then by its return type. A bool returns true,
        /// another value type returns its default (an int gives 0), and void and reference types
        /// return null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.Name == "get_LoggedIn" ? LoggedIn
            : method.ReturnType == typeof(bool) ? true
            : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    static T Make<T>() where T : class => DispatchProxy.Create<T, Fake>();

    // After sign-in the navigation bar offers the components the user's scopes open, and picking
    // advanced tagging asks the main view model to navigate there.
    [AvaloniaFact]
    public void After_sign_in_the_navigation_bar_offers_advanced_tagging_and_picking_it_navigates()
    {
        var vm = new NavigationBarViewModel(Make<IAuthenticationService>(), Make<IScopeService>(), Make<IAppStateResettingService>(), Make<IAppModalsService>());
        var navigated = new List<string>();
        using var _ = vm.Navigate.Subscribe(navigated.Add);
        var view = new NavigationBarView { DataContext = vm };
        new Window { Content = view, Width = 800, Height = 100 }.Show();

        // A null user is pushed, so only the sign-in event itself drives the bar here.
        Fake.LoggedIn.OnNext(null!);
        Dispatcher.UIThread.RunJobs();

        // Captions become the keys, so two buttons with the same caption would make ToDictionary
        // throw.
        var buttons = view.GetVisualDescendants().OfType<RadioButton>().ToDictionary(b => (string)b.Content!);
        Assert.True(view.GetVisualDescendants().OfType<DockPanel>().First().IsEffectivelyVisible);
        Assert.True(buttons["Advanced Tagging"].IsEnabled);
        Assert.True(buttons["Multigame"].IsEnabled);

        buttons["Advanced Tagging"].IsChecked = true;
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { "AdvancedTaggingMain" }, navigated);
    }
}
