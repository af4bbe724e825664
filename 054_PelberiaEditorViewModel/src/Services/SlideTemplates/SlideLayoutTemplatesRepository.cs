/*
 * Keeps an observable list of slide layout templates backed by a persistent store. Add, Remove and
 * MarkAsRecent edit the in-memory list and then call Save, which writes up to 20 entries and
 * reloads the list from the store. The list is rebuilt whenever the store reports loaded user
 * data, with nine built-in templates as a fallback. Entries that are removed or evicted have their
 * thumbnails deleted.
 */
using System.Reactive.Linq;
using ReactiveUI;
using DynamicData;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services.SlideTemplates;

public class SlideLayoutTemplatesRepository : ServiceBase, ISlideLayoutTemplatesRepository
{
    private const int LimitCount = 20;

    private readonly ISlideLayoutTemplatesInfoStore _store;
    private readonly ISlideLayoutThumbnailImageService _thumbnailService;
    private readonly SourceList<SlideLayoutTemplateItem> _items = new();

    public SlideLayoutTemplatesRepository(
        ISlideLayoutTemplatesInfoStore store,
        ISlideLayoutThumbnailImageService thumbnailService)
    {
        _store = store;
        _thumbnailService = thumbnailService;

        // Reloads whenever the store signals that user data is loaded; the subscription is
        // disposed together with the service's Disposables.
        Observable.FromEvent(
                h => _store.UserDataLoaded += h,
                h => _store.UserDataLoaded -= h)
            .Subscribe(_ => Load())
            .DisposeWith(Disposables);

        Load();
    }

    public IObservable<IChangeSet<SlideLayoutTemplateItem>> Connect() => _items.Connect(null);

    public IReadOnlyCollection<SlideLayoutTemplateItem> GetItems() => _items.Items.ToArray();

    public async Task Add(Guid slideId, string title, string templateDataJson)
    {
        if (slideId == Guid.Empty)
        {
            return;
        }

        // A template with the same slide id is replaced instead of duplicated, and its old
        // thumbnail is deleted so a stale image is not kept for the new JSON.
        var existing = _items.Items.FirstOrDefault(x => x.SlideId == slideId);
        SlideLayoutTemplateItem item = new(null, slideId, title, templateDataJson, DateTimeOffset.UtcNow);

        _items.Edit(u =>
        {
            if (existing is not null)
            {
                u.Remove(existing);
                _thumbnailService.Delete(existing.SlideId);
            }

            u.Insert(0, item);

            // Trimming from the end evicts entries beyond 20, along with their thumbnails, and
            // keeps the new item at index 0.
            while (u.Count > LimitCount)
            {
                var overflow = u[^1];
                _thumbnailService.Delete(overflow.SlideId);
                u.RemoveAt(u.Count - 1);
            }
        });

        await Save().ConfigureAwait(false);
    }

    public async Task Remove(params Guid[] ids)
    {
        if (ids is null || ids.Length == 0)
        {
            return;
        }

        var idSet = new HashSet<Guid>(ids);
        // Matches are gathered before editing; ids with no matching item are ignored, and
        // duplicate ids collapse in the set.
        var itemsToRemove = _items.Items.Where(x => idSet.Contains(x.SlideId)).ToArray();

        _items.Edit(u =>
        {
            foreach (var item in itemsToRemove)
            {
                u.Remove(item);
                _thumbnailService.Delete(item.SlideId);
            }
        });

        await Save().ConfigureAwait(false);
    }

    public async Task MarkAsRecent(Guid templateId)
    {
        if (templateId == Guid.Empty)
        {
            return;
        }

        var existing = _items.Items.FirstOrDefault(x => x.SlideId == templateId);

        if (existing is null)
        {
            return;
        }

        // Items are records, so a copy with a fresh timestamp replaces the original instead of the
        // original being mutated.
        var updated = existing with { LastUsedTimestampUtc = DateTimeOffset.UtcNow };
        _items.Replace(existing, updated);
        await Save().ConfigureAwait(false);
    }

    private void Load()
    {
        var templates = _store.GetTemplates();

        if (templates is null || templates.Length <= 0)
        {
            templates = CreateDefaultTemplates(9);
        }

        var orderedList = templates
            .OrderByDescending(x => x.LastUsedTimestampUtc)
            .ToArray();

        _items.Edit(u =>
        {
            u.Clear();
            foreach (var template in orderedList)
            {
                u.Add(template);
            }
        });
    }

    private async Task Save()
    {
        // When the store is not loaded, nothing is written and the in-memory edits stand until the
        // next Load replaces them.
        if (!_store.IsLoaded)
        {
            return;
        }

        var limit = _items.Items
            .OrderByDescending(x => x.LastUsedTimestampUtc)
            .Take(LimitCount)
            .ToArray();

        await _store.SaveTemplates(limit).ConfigureAwait(false);

        var newTemplates = _store.GetTemplates();

        // The list is then replaced by the store's contents, which makes the store the source of
        // truth.
        _items.Edit(u =>
        {
            u.Clear();
            u.AddRange(newTemplates);
        });
    }

    private static SlideLayoutTemplateItem[] CreateDefaultTemplates(int count)
    {
        // Timestamps differ only in the minute, count - i, so template 1 is newest and sorts
        // first; with count 9, template 1 gets minute 8 and template 9 gets minute 0.
        return Enumerable.Range(1, count)
            .Select(i => new SlideLayoutTemplateItem(
                null,
                Guid.NewGuid(),
                Resources.SlideLayoutTemplatesDefaults.ResourceManager.GetString($"Template_{i}_Title"),
                Resources.SlideLayoutTemplatesDefaults.ResourceManager.GetString($"Template_{i}_Json"),
                new DateTimeOffset(2000, 1, 1, 1, count - i, 0, TimeSpan.Zero)))
            .ToArray();
    }
}
