using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Services.Messaging;
using LanvaLix;
using LanvaLix.Security;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels.Messaging;

public partial class ThreadViewModel : ReactiveViewModel
{
    private const string Unknown = "...";

    private ThreadModel ThreadModel { get; set; }

    public ThreadKey Key { get;  }

    [Reactive]
    public partial bool IsUnread { get; private set; }

    [Reactive]
    public partial ThreadSubjectInfo? ThreadSubjectInfo { get; set; }

    [Reactive]
    public partial LastMessageInfo? LastChatMessage { get; private set; }

    [Reactive]
    public partial bool IsPlayingClip { get; set; }

    private string? _editDisplayInfo;
    /// <summary>
    /// Cached until ThreadSubjectInfo changes; the subscription below clears the cache and raises
    /// the change so bindings call the getter again.
    /// </summary>
    public string EditDisplayInfo => _editDisplayInfo ??= ComputeEditDisplayInfo();

    private string? _clipDisplayInfo;
    public string ClipDisplayInfo => _clipDisplayInfo ??= ComputeClipDisplayInfo();

    private string? _lastMessageDisplayInfo;
    public string LastMessageDisplayInfo => _lastMessageDisplayInfo ??= ComputeLastMessageDisplayInfo();

    public ThreadViewModel(IMessagingService messagingService, IEditAndClipInfoCache editAndClipInfoCache, ThreadKey key, ISchedulerProvider schedulerProvider)
    {
        Key = key;
        ArgumentNullException.ThrowIfNull(schedulerProvider);

        // Tracks only the thread with this key; when it is removed, QueryWhenChanged yields null
        // and UpdateModel receives it.
        messagingService.Threads.Connect()
            .Filter(x => x.Key == key)
            .QueryWhenChanged(x => x.Items.FirstOrDefault())
            .ObserveOnMainThread(schedulerProvider)
            .Subscribe(UpdateModel)
            .DisposeWith(Disposables);

        // Not marshalled to the main thread, so ThreadSubjectInfo may be set on the cache's
        // thread; the display refresh below is still observed on the main thread.
        editAndClipInfoCache.ThreadInfoChanges
            .Where(x => x.Key == Key)
            .Subscribe(x => { ThreadSubjectInfo = x.SubjectInfo; })
            .DisposeWith(Disposables);

        // WhenAnyValue also fires once with the current value, so the caches start cleared.
        this.WhenAnyValue(x => x.ThreadSubjectInfo)
            .ObserveOnMainThread(schedulerProvider)
            .Subscribe(_ =>
            {
                // Both strings come from ThreadSubjectInfo, so both are cleared and raised
                // together.
                _editDisplayInfo = null;
                _clipDisplayInfo = null;
                this.RaisePropertyChanged(nameof(EditDisplayInfo), nameof(ClipDisplayInfo));
            })
            .DisposeWith(Disposables);

        this.WhenAnyValue(x => x.LastChatMessage)
            .ObserveOnMainThread(schedulerProvider)
            .Subscribe(_ =>
            {
                _lastMessageDisplayInfo = null;
                this.RaisePropertyChanged(nameof(LastMessageDisplayInfo));
            })
            .DisposeWith(Disposables);

        // Seeds from the cache because ThreadInfoChanges delivers only later changes for this key.
        if (editAndClipInfoCache.TryGetThreadSubjectInfo(Key, out var subjectInfo))
        {
            ThreadSubjectInfo = subjectInfo;
        }
    }

    public void UpdateModel(ThreadModel threadModel)
    {
        ThreadModel = threadModel;

        LastChatMessage = ThreadModel.LastMessage;
        IsUnread = ThreadModel.IsUnread;
    }

    /// <summary>
    /// Shows a title only when both the edit and the clip are available, otherwise "...".
    /// </summary>
    private string ComputeEditDisplayInfo()
    {
        if (ThreadSubjectInfo is not null && ThreadSubjectInfo.EditInfo.IsAvailable && ThreadSubjectInfo.ClipInfo.IsAvailable)
        {
            return ThreadSubjectInfo.EditInfo.Title;
        }

        return Unknown;
    }

    /// <summary>
    /// A clip with order 3 and no title gives "#3"; with title "Intro" it gives "#3 | Intro".
    /// </summary>
    private string ComputeClipDisplayInfo()
    {
        if (ThreadSubjectInfo is not null && ThreadSubjectInfo.EditInfo.IsAvailable && ThreadSubjectInfo.ClipInfo.IsAvailable)
        {
            if (string.IsNullOrEmpty(ThreadSubjectInfo.ClipInfo.Title))
            {
                return $"#{ThreadSubjectInfo.ClipInfo.Order}";
            }

            return $"#{ThreadSubjectInfo.ClipInfo.Order} | {ThreadSubjectInfo.ClipInfo.Title}";
        }

        return Unknown;
    }

    private string ComputeLastMessageDisplayInfo()
    {
        // Falls back to "..." while no last message is known.
        return LastChatMessage?.DisplayTextWithInitials ?? Unknown;
    }
}
