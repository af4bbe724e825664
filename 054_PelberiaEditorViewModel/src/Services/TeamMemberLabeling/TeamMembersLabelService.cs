/*
 * Keeps an in-memory cache of team-member labels, keyed by id, where each label is backed by a
 * root editor folder of the user content type whose content lists user references.
 * LoadTeamMemberLabels replaces the whole cache from the data provider. Add, rename, delete,
 * assign and unassign first write the folder state through the data aggregator and then update the
 * cache, so a failing write leaves the cache as it was. Rename, delete, assign and unassign then
 * push the affected user ids on TeamMemberLabelUpdated. GetLabels answers from the cache alone.
 */
using DynamicData;
using DynamicData.Kernel;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Folders;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Security;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.TeamMemberLabeling
{
	public class TeamMembersLabelService : ITeamMembersLabelService
	{
		/// <summary>
		/// Used both to query existing label folders and to create new ones, so labels and the
		/// folders loaded back always share this content type.
		/// </summary>
		private const EditorFolderContentType EditorFolderContentType = LanvaLix.Editor.EditorFolderContentType.User;
		private readonly IDataProvider _dataProvider;
		private readonly IDataAggregator _dataAggregator;

		public TeamMembersLabelService(IDataProvider dataProvider, IDataAggregator dataAggregator)
		{
			_dataProvider = dataProvider;
			_dataAggregator = dataAggregator;
		}

		public IObservableCache<LabelModel, string> Labels => LabelsCache.AsObservableCache();

		private SourceCache<LabelModel, string> LabelsCache { get; } = new SourceCache<LabelModel, string>(x => x.Id);

		public async Task LoadTeamMemberLabels()
		{
			// Only root folders become labels; folders with a parent are dropped.
			var folders = (await _dataProvider.EditorFolders.GetByType(EditorFolderContentType, CancellationToken.None))
				.Where(x => x.ParentFolder == null)
				.ToList();
			var labelModels = CreateLabelModels(folders).ToArray();
			LoadLabelsCache(labelModels);
		}

		private static IEnumerable<LabelModel> CreateLabelModels(List<EditorFolder> editorFolders) => editorFolders.Select(x => new LabelModel(x.Id, x.Title, x.GetNewState()));

		private void LoadLabelsCache(IEnumerable<LabelModel> labelModels)
		{
			// Clear and refill happen inside one Edit batch, so they are published as a single
			// change set rather than as an empty cache followed by a filled one.
			LabelsCache.Edit(updater =>
			{
				updater.Clear();
				updater.AddOrUpdate(labelModels);
			});
		}

		public async Task<LabelModel> AddLabel(string name)
		{
			// A new folder has no content, so the new label starts with no users, and no
			// notification is sent.
			var folder = new EditorFolder {Title = name, ContentType = EditorFolderContentType };
			var folderState = folder.GetNewState();
			await _dataAggregator.EditorFolders.Create(folderState);

			var labelModel = new LabelModel(folderState.Id, folderState.Title, folderState);
			LabelsCache.AddOrUpdate(labelModel);

			return labelModel;
		}

		public async Task RenameLabel(LabelModel label, string newName)
		{
			var folder = LabelsCache.Lookup(label.Id);
			if (!folder.HasValue)
			{
				return;
			}

			// Casts the stored state and gives it an empty content list if it had none, so the
			// title change and the user-id read below work on a label that has no users yet.
			var folderState = GetSafeEditorFolderState(folder.Value.FolderState);
			folderState.Data.Title = newName;
			await _dataAggregator.EditorFolders.Update(folderState);

			// A fresh model is built from the updated state so the cached title shows the new
			// name.
			var labelModel = new LabelModel(folderState.Id, folderState.Title, folderState);
			LabelsCache.AddOrUpdate(labelModel);

			var userIds = GetUserIds(folderState);
			NotifyTeamMembers(userIds);
		}

		public async Task<bool> DeleteLabel(LabelModel label)
		{
			var folder = LabelsCache.Lookup(label.Id);
			if (!folder.HasValue)
			{
				return false;
			}

			var folderState = GetSafeEditorFolderState(folder.Value.FolderState);

			// Ids are read before the content is cleared, so subscribers still learn which users
			// had the label.
			var userIds = GetUserIds(folderState);

			// the content has to be cleared and updated before the folder is deleted
			folderState.Data.Content = null;
			await _dataAggregator.EditorFolders.Update(folderState);
			await _dataAggregator.EditorFolders.Delete(folderState);

			LabelsCache.Remove(label);

			NotifyTeamMembers(userIds);

			return true;
		}

		public IEnumerable<LabelModel> GetLabels(string userId)
		{
			return LabelsCache.Items
				.Where(x => x.FolderState != null)
				.Select(x => (folder: x, userReferences: GetSafeEditorFolderState(x.FolderState).Data.Content))
				.Where(x => x.userReferences.Any(c => c.Id == userId))
				.Select(x => x.folder)
				.ToList();
		}

		public async Task AssignLabel(LabelModel label, string[] userIds)
		{
			var folder = LabelsCache.Lookup(label.Id);
			if (!folder.HasValue)
			{
				return;
			}

			var folderState = GetSafeEditorFolderState(folder.Value.FolderState);
			var existingUserIds = GetUserIds(folderState);
			// Duplicates in the input collapse, and ids already present are skipped: input
			// ["a","b","a"] with existing ["b"] gives {"a"}, so one reference is added and only
			// "a" is notified.
			var newUserIds = userIds.ToImmutableHashSet().Except(existingUserIds);

			if (!newUserIds.Any())
			{
				return;
			}

			foreach (var newUserId in newUserIds)
			{
				folderState.Data.Content.Add(new UserRef { Id = newUserId });
			}

			await _dataAggregator.EditorFolders.Update(folderState);

			LabelsCache.AddOrUpdate(folder.Value);

			NotifyTeamMembers(newUserIds.ToArray());
		}

		public async Task UnassignLabel(LabelModel label, string[] userIds)
		{
			var folder = LabelsCache.Lookup(label.Id);
			if (!folder.HasValue)
			{
				return;
			}

			var folderState = GetSafeEditorFolderState(folder.Value.FolderState);
			var existingUserIds = GetUserIds(folderState);
			// Only ids actually on the label are kept: input ["a","c"] with existing ["a","b"]
			// gives {"a"}; if none match, nothing is written.
			var userIdsToRemove = userIds.ToImmutableHashSet().Intersect(existingUserIds);

			if (!userIdsToRemove.Any())
			{
				return;
			}

			// Every reference whose id is in the set is dropped, including repeated references to
			// the same user.
			folderState.Data.Content = folderState.Data.Content.Where(x => !userIdsToRemove.Contains(x.Id)).ToList();
			await _dataAggregator.EditorFolders.Update(folderState);

			LabelsCache.AddOrUpdate(folder.Value);

			NotifyTeamMembers(userIdsToRemove.ToArray());
		}

		public IObservable<string[]> TeamMemberLabelUpdated => _teamMemberLabelUpdated;
		private readonly Subject<string[]> _teamMemberLabelUpdated = new();

		private void NotifyTeamMembers(string[] userIds)
		{
			// An empty id list emits nothing, for example when a renamed label has no users.
			if (userIds.Length == 0)
			{
				return;
			}

			_teamMemberLabelUpdated.OnNext(userIds);
		}

		/// <summary>
		/// The cast throws if the state is not an EditorFolderState; the returned object is the one
		/// stored on the label model, so changes to its data are seen through the cached label.
		/// </summary>
		private static EditorFolderState GetSafeEditorFolderState(IFolderState folderState)
		{
			var teamLabelFolderState = (EditorFolderState)folderState;
			var editorFolder = teamLabelFolderState.Data;
			editorFolder.Content ??= [];
			return teamLabelFolderState;
		}

		private static string[] GetUserIds(EditorFolderState folderState) => folderState.Data.Content.Select(x => x.Id).ToArray();
	}
}
