/*
 * Supports closing several panels with a single prompt. GetCandidateEditIds collects the edit ids
 * of closable dynamic panes, and ConfirmDirtyEditsIfNeeded asks the registry which of them are
 * dirty. It shows one message box and stores a Yes or No answer as the registry's common confirm
 * result. Clear removes that stored answer again.
 */
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
	public class TempEditBatchCloseConfirmation : ITempEditBatchCloseConfirmation
	{
		private readonly IAutoSavedEditRegistry _autoSavedEditRegistry;
		private readonly IDialogService _dialogService;

		public TempEditBatchCloseConfirmation(IAutoSavedEditRegistry autoSavedEditRegistry, IDialogService dialogService)
		{
			_autoSavedEditRegistry = autoSavedEditRegistry ?? throw new ArgumentNullException(nameof(autoSavedEditRegistry));
			_dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
		}

		public static IEnumerable<string> GetCandidateEditIds(IEnumerable<PanelBaseViewModel> panels)
		{
			if (panels == null)
			{
				throw new ArgumentNullException(nameof(panels));
			}

			// The query is deferred, so the panels are enumerated only when the result is
			// consumed. Empty ids are dropped, and Distinct makes two panels showing the same edit
			// count once.
			return panels
				.Where(p => p.CanUserClose)
				.OfType<DynamicPaneViewModel>()
				.Select(p => p.EditId)
				.Where(id => !string.IsNullOrEmpty(id))
				.Distinct();
		}

		public async Task<bool> ConfirmDirtyEditsIfNeeded(IEnumerable<string> candidateEditIds)
		{
			if (candidateEditIds == null)
			{
				throw new ArgumentNullException(nameof(candidateEditIds));
			}

			// The registry keeps only the dirty ids; when none are dirty this returns true without
			// showing a dialog or storing an answer.
			IReadOnlyList<string> editTitles = _autoSavedEditRegistry.GetDirtyEditTitles(candidateEditIds);
			if (editTitles.Count == 0)
			{
				return true;
			}

			// 0 => Yes to All -> Keep saved edit
			// 1 => No to All -> Discard saved edit
			var result = await ShowKeepSavedEditsConfirmation(editTitles);
			// A dismissed dialog (null) or the third button, Cancel (2), stops the close and
			// stores nothing.
			if (result != 0 && result != 1)
			{
				return false;
			}

			_autoSavedEditRegistry.SetCommonConfirmResult(result.Value);
			return true;
		}

		public void Clear()
		{
			_autoSavedEditRegistry.ClearCommonConfirmResult();
		}

		private Task<int?> ShowKeepSavedEditsConfirmation(IReadOnlyList<string> editTitles)
		{
			// One dirty edit gets singular wording with plain Yes/No buttons; their indexes 0 and
			// 1 mean the same as the "to All" buttons.
			if (editTitles.Count == 1)
			{
				return _dialogService.MessageBoxAsync(
					"Synergy Editor",
					"Changes have been made to the temp edit:" + Environment.NewLine + Environment.NewLine +
					editTitles[0] + Environment.NewLine + Environment.NewLine +
					"Do you want to save it permanently?",
					["Yes", "No", "Cancel"]);
			}

			// Each title becomes its own bulleted line in the multi-edit message.
			string titleList = string.Join(Environment.NewLine, editTitles.Select(title => "• " + title));
			return _dialogService.MessageBoxAsync(
				"Synergy Editor",
				"Changes have been made to these temp edits:" + Environment.NewLine + Environment.NewLine +
				titleList + Environment.NewLine + Environment.NewLine +
				"Do you want to save them permanently?",
				["Yes to All", "No to All", "Cancel"]);
		}
	}
}
