/*
 * Tracks auto-saved temporary edits through a per-entry state machine of Saving, Registered,
 * Unregistering and Final, and removes an entry once it is deleted, kept or treated as saved.
 * Register runs the save callback and resolves the entry's Saved task. Unregister waits on that
 * task before deleting, so a delete requested during a save acts on the saved id. SetDirty marks
 * saved entries so Unregister asks the confirm callback before deleting. Registration changes are
 * published through the event manager, and one common confirm answer can be stored for a batch of
 * closes.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
	public class InMemoryAutoSavedEditRegistry : IAutoSavedEditRegistry, IRegistryQuery
	{
		private readonly IEventManager _eventManager;
		/// <summary>
		/// Entries are found by TransientId while saving and by Id afterwards; the Id is empty
		/// until the save or a checkpoint supplies it.
		/// </summary>
		private readonly List<RegEntry> _entries = [];

		public InMemoryAutoSavedEditRegistry(IEventManager eventManager)
		{
			_eventManager = eventManager ?? throw new NullReferenceException(nameof(eventManager));
			AutoSaveEnabled = true;
		}

		public async Task<bool> Register(Guid transientId, Func<Task<string>> save)
		{
			if (save == null)
			{
				throw new ArgumentNullException(nameof(save));
			}
			// A repeated transient id returns false without running the save callback.
			var entry = _entries.FirstOrDefault(x => x.TransientId == transientId);
			if (entry != null)
			{
				// just to be more relaxed, don't throw an exception
				return false;
			}

			// The entry is added before the save is awaited, so Unregister and SavingIdCheckPoint
			// can find it while the save is running.
			entry = new RegEntry { TransientId = transientId, State = RegEntryState.Saving };
			_entries.Add(entry);

			try
			{
				entry.Id = await save();
			}
			catch
			{
				// On failure the entry is removed and Saved resolves false, so a waiting
				// Unregister returns false instead of waiting forever; the exception still reaches
				// the caller.
				_entries.Remove(entry);
				entry.Saved.TrySetResult(false);
				throw;
			}
			// SetDirty only touches entries with this flag set, so edits made before the save
			// finishes are not marked.
			entry.IsSaveCompleted = true;

			// The state may have changed while the save was awaited. Registered means
			// SavingIdCheckPoint already promoted the entry and published the notification, so it
			// is not repeated.
			switch (entry.State)
			{
				case RegEntryState.Saving:
					entry.State = RegEntryState.Registered;
					NotifyRegistrationChanged(entry.Id, true);
					entry.Saved.TrySetResult(true);
					return true;
				case RegEntryState.Registered:
					entry.Saved.TrySetResult(true);
					return true;
				case RegEntryState.Unregistering:
					// delete was called during saving
					entry.Saved.TrySetResult(true);
					return false;
				case RegEntryState.Final:
					return false;
				default:
					throw new NotImplementedException($"Unknown state {entry.State}");
			}
		}

		public async Task<bool?> Unregister(Guid transientId, Func<Task<int?>> confirm, Func<string, Task> delete)
		{
			if (confirm == null)
			{
				throw new ArgumentNullException(nameof(confirm));
			}
			if (delete == null)
			{
				throw new ArgumentNullException(nameof(delete));
			}

			var entry = _entries.FirstOrDefault(x => x.TransientId == transientId);
			if (entry == null)
			{
				return false;
			}

			switch (entry.State)
			{
				case RegEntryState.Saving:
				case RegEntryState.Registered:
					// The state is set before awaiting, so a second Unregister returns false and
					// Register's switch sees the pending delete.
					entry.State = RegEntryState.Unregistering;
					// Waits for this entry's save to finish so delete gets a real id.
					if (!await entry.Saved.Task)
					{
						return false;
					}
					var result = await ProcessDeleteWithChecking(entry, confirm, delete);
					// A cancelled confirmation (null) puts the entry back to Registered so it can
					// be unregistered again; kept or deleted entries were already removed and end
					// as Final.
					entry.State = result == null ? RegEntryState.Registered : RegEntryState.Final;
					return result;
				case RegEntryState.Unregistering:
				case RegEntryState.Final:
					return false;
				default:
					throw new NotImplementedException($"Unknown state {entry.State}");
			}
		}

		private async Task<bool?> ProcessDeleteWithChecking(RegEntry entry, Func<Task<int?>> confirm, Func<string, Task> delete)
		{
			// Clean entries are deleted without asking. The confirm callback returns 0 to keep, 1
			// to delete, or null to cancel; any other value also ends as null.
			if (!entry.IsDirty)
			{
				await delete(entry.Id);
				RemoveRegistrationAndNotify(entry);
				return true;
			}

			var confirmResult = await confirm();
			if (confirmResult != null)
			{
				switch (confirmResult.Value)
				{
					// 0 => keep the saved edit
					case 0:
						RemoveRegistrationAndNotify(entry);
						return false;
					// 1 => delete the saved edit
					case 1:
						await delete(entry.Id);
						RemoveRegistrationAndNotify(entry);
						return true;
				}
			}

			// null => cancel confirm result -> do nothing
			return null;
		}

		private void RemoveRegistrationAndNotify(RegEntry entry)
		{
			_entries.Remove(entry);
			NotifyRegistrationChanged(entry.Id, false);
		}

		public bool AutoSaveEnabled { get; }

		public bool SavingIdCheckPoint(Guid transientId, string id)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			// A checkpoint gives the entry its id before the save callback returns and clears
			// IsDirty; when the callback returns, its result overwrites the Id.
			var entry = _entries.FirstOrDefault(x => x.TransientId == transientId);
			if (entry == null)
			{
				return false;
			}

			switch (entry.State)
			{
				case RegEntryState.Saving:
					entry.Id = id;
					entry.State = RegEntryState.Registered;
					entry.IsDirty = false;
					NotifyRegistrationChanged(entry.Id, true);
					return true;
				case RegEntryState.Registered:
				case RegEntryState.Unregistering:
				case RegEntryState.Final:
					// should never happen => ignore it
					return false;
				default:
					throw new NotImplementedException($"Unknown state {entry.State}");
			}
		}

		public bool TreatAsSaved(string id)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			// Only the first entry with this id is checked; a Registered entry is removed and
			// announced as unregistered without calling any delete.
			var entry = _entries.FirstOrDefault(x => x.Id == id);
			if (entry == null)
			{
				return false;
			}

			switch (entry.State)
			{
				case RegEntryState.Registered:
					RemoveRegistrationAndNotify(entry);
					return true;
				case RegEntryState.Saving:
				case RegEntryState.Unregistering:
				case RegEntryState.Final:
					// should never happen => ignore it
					return false;
				default:
					throw new NotImplementedException($"Unknown state {entry.State}");
			}
		}

		public bool IsRegistered(string id)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			return _entries.Any(x => x.Id == id);
		}

		public IReadOnlyList<string> GetDirtyEditTitles(IEnumerable<string> editIds = null)
		{
			// Only dirty entries that are not being unregistered are listed; an empty title falls
			// back to the id.
			IEnumerable<RegEntry> entries = _entries.Where(x => x.IsDirty && (x.State == RegEntryState.Registered || x.State == RegEntryState.Saving));

			if (editIds != null)
			{
				// A passed set is used as-is; any other sequence is copied into a HashSet.
				var editIdSet = editIds as ISet<string> ?? editIds.ToHashSet();
				entries = entries.Where(x => editIdSet.Contains(x.Id));
			}

			return entries.Select(x => string.IsNullOrEmpty(x.Title) ? x.Id : x.Title).ToList();
		}

		public bool SetDirty(Guid transientId, string id, string title = null)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			bool any = false;
			foreach (RegEntry entry in _entries.Where(x => (x.TransientId == transientId || x.Id == id) && x.IsSaveCompleted))
			{
				entry.IsDirty = true;
				if (title != null)
				{
					entry.Title = title;
				}
				any = true; // could be 2 entries with same id (same graph edit split into 2 panels)
			}
			return any;
		}

		/// <summary>
		/// One answer shared by a batch of closes; it stays until ClearCommonConfirmResult is
		/// called.
		/// </summary>
		int? _commonConfirmResult = null;

		public void SetCommonConfirmResult(int result)
		{
			_commonConfirmResult = result;
		}

		public bool TryGetCommonConfirmResult(out int result)
		{
			if (_commonConfirmResult != null)
			{
				result = _commonConfirmResult.Value;
				return true;
			}
			else
			{
				result = 0;
				return false;
			}
		}

		public void ClearCommonConfirmResult()
		{
			_commonConfirmResult = null;
		}

		private void NotifyRegistrationChanged(string editId, bool isRegistered)
		{
			_eventManager.GetEvent<AutoSavedEditRegistrationChangedEvent>().Publish(new AutoSavedEditRegistrationEventArgs(editId, isRegistered));
		}
	}

	/// <summary>
	/// Saved resolves true after a successful save and false when the save threw.
	/// </summary>
	internal class RegEntry
	{
		public Guid TransientId { get; set; }
		public string Id { get; set; }
		public string Title { get; set; }
		public bool IsDirty { get; set; }
		public RegEntryState State { get; set; }
		public bool IsSaveCompleted { get; set; }
		public TaskCompletionSource<bool> Saved { get; } = new TaskCompletionSource<bool>();
	}
}
