/*
 * Keeps the user's slide layout templates in memory and persists them as generic items of the
 * SlideLayoutTemplate type through the base store. Loading converts stored items into templates
 * and swaps the array in under LockObject; ResetState empties it. Saving swaps in the new array
 * first, then diffs it against the old array to decide which items to create, update or delete.
 * Afterwards it copies the ids from the saved items back onto the new templates.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Configuration;
using LanvaLix.Editor;


namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
	public class SlideLayoutTemplatesInfoStore : GenericItemsInfoStoreBase, ISlideLayoutTemplatesInfoStore
	{
		private const string TemplateDataJsonKey = "templateDataJson";
		private const string LastUsedTimestampUtcKey = "lastUsedTimestampUtc";
		private const string SlideIdKey = "slideId";
		private static readonly GenericItemType TemplateGenericItemType = GenericItemType.SlideLayoutTemplate;

		public SlideLayoutTemplatesInfoStore(IUserContext userContext, IDataProvider dataProvider,
			IDataAggregator dataAggregator)
			: base(userContext, dataProvider, dataAggregator)
		{
		}

		private SlideLayoutTemplateItem[] _templates = Array.Empty<SlideLayoutTemplateItem>();

		public SlideLayoutTemplateItem[] GetTemplates()
		{
			lock (LockObject)
			{
				// Returns the shared array itself, not a copy, so callers hold the same instances
				// that the next save compares against.
				return _templates;
			}
		}

		protected override GenericItemType StoreType => TemplateGenericItemType;

		protected override void ResetState()
		{
			_templates = Array.Empty<SlideLayoutTemplateItem>();
		}

		protected override Task OnLoadAsync(IEnumerable<GenericItem> items, string userName)
		{
			var templates = LoadTemplates(items);
			
			lock (LockObject)
			{
				_templates = templates;
			}
			
			return Task.CompletedTask;
		}

		/// <summary>
		/// Swaps in the given set, then stores only what differs from the set before: new templates
		/// created, changed ones updated, missing ones deleted.
		/// </summary>
		public async Task SaveTemplates(SlideLayoutTemplateItem[] templates)
		{
			templates ??= Array.Empty<SlideLayoutTemplateItem>();
			SlideLayoutTemplateItem[] previous;
			lock (LockObject)
			{
				// The swap happens before the write, so readers see the new set even while the
				// save is still running.
				previous = _templates;
				_templates = templates;
			}

			var (newTemplates, changedTemplates, removedTemplateIds) = BuildSaveChanges(previous, templates);
			var newItems = newTemplates.Select(CreateTemplateItem).ToArray();
			await SaveItemsAsync(newItems, changedTemplates.Select(CreateTemplateItem), removedTemplateIds);
			// The ids the servers gave the new items go back to their templates, so the next save updates them.
			for (var i = 0; i < newItems.Length; i++)
				newTemplates[i].Id = newItems[i].Id;
		}

		private static (SlideLayoutTemplateItem[] newTemplates, 
			SlideLayoutTemplateItem[] changedTemplates, 
			string[] removedTemplateIds) BuildSaveChanges(
			IEnumerable<SlideLayoutTemplateItem> previousTemplates, IEnumerable<SlideLayoutTemplateItem> currentTemplates)
		{
			// Templates with blank ids cannot match stored items and are left out. A duplicate id
			// among the rest makes ToDictionary throw.
			var previousTemplatesDictionary = previousTemplates
				.Where(x => !string.IsNullOrWhiteSpace(x.Id))
				.ToDictionary(x => x.Id, x => x);

			var currentTemplatesArray = currentTemplates.ToArray();

			// Example: previous is {A, B} and current is {A edited, C with no id}. C is new, A is
			// changed if it no longer equals the old A, and B's id is removed.
			var newTemplates = currentTemplatesArray
				.Where(template => template.Id == null || !previousTemplatesDictionary.ContainsKey(template.Id))
				.ToArray();
			// What counts as changed depends on how SlideLayoutTemplateItem defines !=.
			var changedTemplates = currentTemplatesArray
				.Where(template => template.Id != null
				                   && previousTemplatesDictionary.TryGetValue(template.Id, out var previousTemplate)
				                   && previousTemplate != template)
				.ToArray();
			var removedTemplateIds = previousTemplatesDictionary.Keys
				.Except(currentTemplatesArray.Select(x => x.Id))
				.ToArray();

			return (newTemplates, changedTemplates, removedTemplateIds);
		}

		private static GenericItem CreateTemplateItem(SlideLayoutTemplateItem template)
		{
			// The extended keys written here are the same ones LoadTemplates reads back.
			return new GenericItem
			{
				Id = template.Id,
				Name = template.Title,
				Type = TemplateGenericItemType,
				Extended = new Dictionary<string, object>
				{
					[SlideIdKey] = template.SlideId,
					[TemplateDataJsonKey] = template.TemplateDataJson,
					[LastUsedTimestampUtcKey] = template.LastUsedTimestampUtc,
				}
			};
		}

		private static SlideLayoutTemplateItem[] LoadTemplates(IEnumerable<GenericItem> items)
		{
			var templates = new List<SlideLayoutTemplateItem>();

			foreach (var item in items)
			{
				// Missing or mistyped values fall back to defaults. The timestamp accepts a
				// DateTimeOffset or a DateTime, which converts implicitly. The slide id accepts a
				// Guid or a string read by Guid.Parse, which throws if the string is malformed.
				var templateJson = TryGetExtended<string, string>(item, TemplateDataJsonKey);
				var timestamp = TryGetExtended<DateTimeOffset, DateTime>(item, LastUsedTimestampUtcKey,
					o => o);
				var slideId = TryGetExtended<Guid, string>(item, SlideIdKey, Guid.Parse);

				templates.Add(new SlideLayoutTemplateItem(item.Id, slideId, item.Name, templateJson, timestamp));
			}

			return templates.ToArray();
		}
		
		private static T TryGetExtended<T, T2>(GenericItem item, string key, Func<T2, T> converter = default)
		{
			// A null item, a null Extended or a missing key all give default(T).
			if (item == default)
			{
				return default;
			}

			if (item.Extended?.TryGetValue(key, out var obj) != true)
			{
				return default;
			}
			
			switch (obj)
			{
				// A value already of type T is returned as is. Otherwise a T2 value is converted
				// only when a converter was passed, and any other type gives default.
				case T val:
					return val;
				case T2 val2 when converter != default:
					return converter(val2);
				default:
					return default;
			}
		}
	}
}
