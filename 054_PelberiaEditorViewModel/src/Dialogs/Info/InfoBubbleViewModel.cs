/*
 * Backs a dismissible info bubble that holds a message, an open flag and a learn-more link. Both
 * commands close the bubble and then invoke the callback given to the constructor; the learn-more
 * command first asks the application to open the link.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs.Info;

public partial class InfoBubbleViewModel : ReactiveObject
{
    private readonly IApplication _application;
    private readonly Action _onDoNotShowAgain;
	[Reactive]
	private string _message;
	[Reactive]
	private bool _isOpen;
	[Reactive]
	private string _learnMoreUri;

	public bool IsTriangleAllowedToShow => false;

    public ICommand DismissCommand { get; }
    public ICommand LearnMoreCommand { get; }

    public InfoBubbleViewModel()
    {
        LearnMoreCommand = new Command(NavigateToUri);
        DismissCommand = new Command(Dismiss);
    }

	public InfoBubbleViewModel(IApplication application, Action onDoNotShowAgain)
    {
        _application = application;
        _onDoNotShowAgain = onDoNotShowAgain;

        LearnMoreCommand = new Command(NavigateToUri);
        DismissCommand = new Command(Dismiss);
    }

    /// <summary>
    /// Opens the link, closes the bubble, then runs the callback. It repeats Dismiss's steps
    /// instead of calling it, so an override of Dismiss does not change this path.
    /// </summary>
    private void NavigateToUri()
    {
		_application.NavigateToUri(LearnMoreUri);
		IsOpen = false;
		_onDoNotShowAgain();
    }

    protected virtual void Dismiss()
    {
        IsOpen = false;
        _onDoNotShowAgain();
    }
}
