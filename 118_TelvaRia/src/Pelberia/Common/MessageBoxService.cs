/*
 * Shows modal message boxes and returns the button choice as a nullable bool. A caller either
 * picks a preset MessageButtons layout, which is expanded into caption/value pairs, or supplies
 * its own checked list of up to three pairs. Either list goes to the factory to build a view
 * model. That view model is published on ShowMessageBoxView for a view to display, and its first
 * Result is awaited and returned. The publishing subject is created lazily, on the main-thread
 * scheduler, the first time ShowMessageBoxView is read.
 */
using Pelberia.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ReactiveUI;

namespace Pelberia.Common;

public class MessageBoxService : IMessageBoxServiceInternal
{
    #region Fields

    private readonly IMessageBoxViewModelFactory _viewModelFactory;

    /// <summary>
    /// Stays null until ShowMessageBoxView is first read, so view models published before then
    /// reach no one.
    /// </summary>
    private ISubject<IMessageBoxViewModel>? _showMessageBoxView;

    #endregion Fields

    #region Constructors

    public MessageBoxService(IMessageBoxViewModelFactory viewModelFactory)
    {
        _viewModelFactory = viewModelFactory;
    }

    #endregion Constructors

    #region IMessageBoxService

    /// <summary>
    /// Created on first access and reused afterwards; values are delivered through
    /// RxApp.MainThreadScheduler.
    /// </summary>
    IObservable<IMessageBoxViewModel> IMessageBoxServiceInternal.ShowMessageBoxView => _showMessageBoxView ??= new ScheduledSubject<IMessageBoxViewModel>(RxApp.MainThreadScheduler);

    /// <summary>
    /// The view model is disposed by the using declaration only after its first result has arrived.
    /// </summary>
    public async Task<bool?> ShowMessage(string caption, string text, MessageButtons buttons)
    {
        using IMessageBoxViewModel viewModel = _viewModelFactory.GetViewModel(caption, text, ConvertToButtonsArray(buttons));

        // Published before Result is awaited, so the view receives the view model before the
        // method waits on its answer.
        _showMessageBoxView?.OnNext(viewModel);

        // FirstAsync completes with the first value the view model emits, for example true from OK
        // or null from Cancel or close.
        return await viewModel.Result.FirstAsync();
    }

    /// <summary>
    /// Each tuple becomes one button, in order, and its Value is what the method returns when that
    /// button is pressed.
    /// </summary>
    public async Task<bool?> ShowCustomMessage(string caption, string text, params (string Caption, bool? Value)[] buttons)
    {
        // Runs before any view model is built, so invalid input throws without showing anything.
        ValidateCustomInput(buttons);

        CustomMessageBoxButton[] buttonsArray = buttons.Select(b => new CustomMessageBoxButton(b.Caption, b.Value)).ToArray();

        using IMessageBoxViewModel viewModel = _viewModelFactory.GetViewModel(caption, text, buttonsArray);

        _showMessageBoxView?.OnNext(viewModel);

        return await viewModel.Result.FirstAsync();
    }

    #endregion IMessageBoxService

    #region Private methods

    /// <summary>
    /// The first button always maps to true. Cancel-like buttons map to null, which is the same
    /// value a plain close produces, so callers cannot tell those two apart. For example,
    /// YesNoCancel gives Yes→true, No→false and Cancel→null.
    /// </summary>
    private IReadOnlyCollection<CustomMessageBoxButton> ConvertToButtonsArray(MessageButtons buttons)
    {
        return buttons switch
        {
            MessageButtons.OK => [new CustomMessageBoxButton("OK", true)],
            MessageButtons.OKCancel => [new CustomMessageBoxButton("OK", true), new CustomMessageBoxButton("Cancel", null)],
            MessageButtons.YesNo => [new CustomMessageBoxButton("Yes", true), new CustomMessageBoxButton("No", false)],
            MessageButtons.RetryCancel => [new CustomMessageBoxButton("Retry", true), new CustomMessageBoxButton("Cancel", null)],
            MessageButtons.YesNoCancel => [new CustomMessageBoxButton("Yes", true), new CustomMessageBoxButton("No", false), new CustomMessageBoxButton("Cancel", null)],
            MessageButtons.AbortRetryIgnore => [new CustomMessageBoxButton("Abort", true), new CustomMessageBoxButton("Retry", false), new CustomMessageBoxButton("Ignore", null)],
            _ => throw new NotSupportedException<MessageButtons>(buttons)
        };
    }

    /// <summary>
    /// Three checks apply. There may be at most three buttons, no two may share a Value, and every
    /// caption must contain non-whitespace text. Because bool? has only three distinct values, the
    /// uniqueness rule alone also caps the count at three. For example, ("Save", true), ("Discard",
    /// false), ("Back", null) passes, while two buttons valued true fail.
    /// </summary>
    private void ValidateCustomInput((string Caption, bool? Value)[] buttons)
    {
        if (Helpers.Count(buttons) > 3)
        {
            throw new ArgumentException("There could be maximum 3 buttons.");
        }

        if (buttons.GroupBy(b => b.Value).Any(g => Helpers.Count(g) > 1))
        {
            throw new ArgumentException("Buttons' values must be unique.");
        }

        if (buttons.Any(b => string.IsNullOrWhiteSpace(b.Caption)))
        {
            throw new ArgumentException("Buttons' captions can not be empty.");
        }
    }

    #endregion Private methods
}
