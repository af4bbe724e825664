/*
 * Row view models for three kinds of customer edits. All three pass the edit state and services to
 * EditRowBaseViewModel. The customer row adds a function key with derived sort and display
 * strings. The source row adds a scope check to the read-only rule and a live-capture flag. The
 * deleted row adds nothing to the base.
 */
using System;
using Pelberia.Client;
using Pelberia.Client.Attributes;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels;

public class CustomerEditRowViewModel : EditRowBaseViewModel
{
	private ActionKeys _functionKey;

	/// <summary>
	/// ActionKeys.None means no function key is assigned.
	/// </summary>
	public bool HasFunctionKey => FunctionKey != ActionKeys.None;

	public ActionKeys FunctionKey
	{
		get => _functionKey;
		set
		{
			// Returning early on an unchanged value stops change notifications from firing again.
			if (value == _functionKey)
				return;

			_functionKey = value;
			// The three derived properties below read FunctionKey, so each one is notified here
			// too, letting bound views refresh them.
			RaisePropertyChanged(nameof(FunctionKey));
			RaisePropertyChanged(nameof(FunctionKeySortString));
			RaisePropertyChanged(nameof(FunctionKeyVisibleString));
			RaisePropertyChanged(nameof(HasFunctionKey));
		}
	}

	/// <summary>
	/// A key with value 12 gives "0012". None gives "z", which sorts after any four-digit string,
	/// so rows without a key come last.
	/// </summary>
	public string FunctionKeySortString => FunctionKey == ActionKeys.None ? "z" : $"{(int) FunctionKey:0000}";

	/// <summary>
	/// None shows as blank. Any other key shows its enum name.
	/// </summary>
	public string FunctionKeyVisibleString => FunctionKey == ActionKeys.None ? string.Empty : $"{FunctionKey}";
	
	/// <summary>
	/// This constructor is for tests and passes only the model to the base, without the services.
	/// </summary>
	[TestsDependencyConstructor]
	protected CustomerEditRowViewModel(CustomerEditState model) : base(model)
	{
	}

	public CustomerEditRowViewModel(CustomerEditState model, IUserContext userContext, IEditLevelSyncService editLevelSyncService, IEditAvailableOfflineService editAvailableOfflineService,
		ISchedulerProvider schedulerProvider) : base(model, userContext, editLevelSyncService, editAvailableOfflineService, schedulerProvider)
	{
	}
}

public class DeletedEditRowViewModel : EditRowBaseViewModel
{
	[TestsDependencyConstructor]
	protected DeletedEditRowViewModel(CustomerEditState model) : base(model)
	{
	}

	public DeletedEditRowViewModel(CustomerEditState model, IUserContext userContext, IEditLevelSyncService editLevelSyncService, IEditAvailableOfflineService editAvailableOfflineService,
		ISchedulerProvider schedulerProvider) : base(model, userContext, editLevelSyncService, editAvailableOfflineService, schedulerProvider)
	{
	}
}

public class SourceEditRowViewModel : EditRowBaseViewModel
{
	private readonly IScopeAccessProvider _userScope;

	public SourceEditRowViewModel(CustomerEditState model, IUserContext userContext, IScopeAccessProvider userScope, IEditLevelSyncService editLevelSyncService, IEditAvailableOfflineService editAvailableOfflineService,
		ISchedulerProvider schedulerProvider) : base(model, userContext, editLevelSyncService, editAvailableOfflineService, schedulerProvider)
	{
		// A null scope provider throws here at construction rather than later inside IsReadOnly.
		_userScope = userScope ?? throw new ArgumentNullException(nameof(userScope));
	}

	internal override bool IsReadOnly(string userId)
	{
		// && binds tighter than ||. The row is read-only when the base says so, or when it is a
		// team source edit and the user cannot manage source edits.
		return base.IsReadOnly(userId) || Model.Data.EditType.IsTeamSourceEdit() && !_userScope.ManageSourceEdits;
	}

	private bool _hasLiveCaptures;
	public bool HasLiveCaptures
	{
		get => _hasLiveCaptures;
		// Set stores the value and raises the change notification.
		set => Set(ref _hasLiveCaptures, value);
	}
}
