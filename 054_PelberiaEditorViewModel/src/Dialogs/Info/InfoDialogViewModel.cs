/*
 * Holds what an info dialog window shows: its kind, title, message, optional custom content, a
 * do-not-show-again option with its text and callback, and a learn-more link. Everything is set
 * once in the constructor, and the learn-more command only asks the application to open the link.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Dialogs.Info;

public partial class InfoDialogViewModel : WindowViewModel
{
	public InfoDialogKind Kind { get; }
	[Reactive] private bool _doNotShowAgain;
	[Reactive] private bool _isInfoButtonVisible;
	[Reactive] private string _learnMoreUri;

	public string DoNotShowAgainMessage { get; }
	public bool UseDoNotShowAgainOption { get; }
	/// <summary>
	/// This callback is only stored and exposed here: nothing in this class invokes it or ties it
	/// to the DoNotShowAgain flag.
	/// </summary>
	public Action OnDoNotShowAgainChanged { get; }
    public ICustomInfoContentViewModel CustomInfoContent { get; }
    public ICommand LearnMoreCommand { get; }
	public string Message { get; }

    public InfoDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, InfoDialogKind kind, string title, string message, ICustomInfoContentViewModel customInfoContent, bool useDoNotShowAgainOption, Action onDoNotShowAgainChanged, string doNotShowAgainMessage, string learnMoreUri)
        : base(infrastructureBroker, appBroker)
	{
		Kind = kind;
        Title = title;
        Message = message;
        CustomInfoContent = customInfoContent;
        UseDoNotShowAgainOption = useDoNotShowAgainOption;
        OnDoNotShowAgainChanged = onDoNotShowAgainChanged;
		DoNotShowAgainMessage = doNotShowAgainMessage;
		LearnMoreUri = learnMoreUri;

        LearnMoreCommand = new Command(NavigateToUri);
    }

	/// <summary>
	/// An open info dialog counts as a duplicate when its kind matches, even if its title or
	/// message differs.
	/// </summary>
	public override bool IsDuplicateInNavigation(DialogViewModel dialog) 
		=> dialog is InfoDialogViewModel infoDialog && infoDialog.Kind == Kind;

	/// <summary>
	/// Unlike the bubble's learn-more command, this one leaves the dialog open and runs no
	/// callback.
	/// </summary>
	private void NavigateToUri()
    {
        AppBroker.Application.NavigateToUri(LearnMoreUri);
    }
}
