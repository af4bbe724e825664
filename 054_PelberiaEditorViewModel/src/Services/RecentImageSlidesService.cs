/*
 * Keeps a most-recent-first list of up to 50 image slides in a DynamicData SourceList, mirrored in
 * the user's import options. The list is filled from stored options at construction and again, on
 * the UI thread, each time configuration reports Loaded. Add, Remove and UpdateTitle each change
 * the list in one batch edit. Save then writes the whole list back and persists the import
 * options.
 */
using System.Collections.Immutable;
using ReactiveUI;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;

using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services;

public class RecentImageSlidesService : ServiceBase, IRecentImageSlidesService
{
    private const int LimitCount = 50;
    private readonly Editor.Services.Interfaces.IUserConfigurationService _userConfigurationService;
    private readonly SourceList<RecentImageSlide> _recentSlideItems = new();

    public RecentImageSlidesService(ContextBroker contextBroker)
    {
        _userConfigurationService = contextBroker.UserConfigurationService;
        // Each Loaded event replaces the in-memory list with the stored one, and the subscription
        // ends when Disposables is disposed.
        Observable.FromEventPattern(h => _userConfigurationService.Loaded += h, h => _userConfigurationService.Loaded -= h)
            .ObserveOnUI()
            .Subscribe(_ => Load())
            .DisposeWith(Disposables);

        Load();
    }

    public IObservable<IChangeSet<RecentImageSlide>> Connect()
    {
        return _recentSlideItems.Connect();
    }

    public async Task Add(params RecentImageSlide[] recentImageSlides)
    {
        if (recentImageSlides is not { Length: > 0 })
        {
            return;
        }

        _recentSlideItems.Edit(u =>
        {
            foreach (var recentImageSlide in recentImageSlides)
            {
                // Removing before inserting moves an existing entry to the front instead of
                // duplicating it. Arguments are placed in order, so Add(a, b) on [c] gives [b, a,
                // c].
                u.Remove(recentImageSlide);
                u.Insert(0, recentImageSlide);

                // Trimming inside the loop holds the count at 50 after every insertion and drops
                // the oldest entries from the end.
                while (u.Count > LimitCount)
                {
                    u.RemoveAt(u.Count - 1);
                }
            }
        });

        await Save();
    }

    public async Task Remove(params RecentImageSlide[] recentImageSlides)
    {
        if (recentImageSlides is not { Length: > 0 })
        {
            return;
        }

        _recentSlideItems.Edit(u =>
        {
            foreach (var recentImageSlide in recentImageSlides)
            {
                u.Remove(recentImageSlide);
            }
        });

        await Save();
    }

    public async Task UpdateTitle(RecentImageSlide recentImageSlide, string newTitle)
    {
        // The index is taken before the edit, and an item that is not in the list is ignored
        // without saving.
        var index = _recentSlideItems.Items.IndexOf(recentImageSlide);
        if (index < 0)
        {
            return;
        }

        _recentSlideItems.Edit(u =>
        {
            // The with expression builds a copy carrying the new title, and that copy takes the
            // old entry's position.
            var updated = recentImageSlide with { Title = newTitle };
            u[index] = updated;
        });

        await Save();
    }

    private void Load()
    {
        var storedList = _userConfigurationService.Options.Current.ImportOptions.RecentlyUsedImagesList ?? ImmutableList<RecentImageSlide>.Empty;

        _recentSlideItems.Edit(u =>
        {
            u.Clear();
            foreach (var item in storedList.Take(LimitCount))
            {
                u.Add(item);
            }
        });
    }

    private async Task Save()
    {
        _userConfigurationService.Options.Current.Update(importOptions =>
        {
            importOptions.RecentlyUsedImagesList = _recentSlideItems.Items.ToImmutableList();
        });

        await _userConfigurationService.SaveImportOptions();
    }
}
