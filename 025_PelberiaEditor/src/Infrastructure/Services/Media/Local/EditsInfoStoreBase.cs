/*
 * Keeps one JSON file of edit info of type T per signed-in user. On each user context change it
 * switches to a file named from the user name and FileExtension, loads it in the background, then
 * raises UserDataLoaded. Subclasses fill in OnInit for a missing file and PruneEdits after a read.
 * Save writes EditsInfo back to the current file.
 */
using Newtonsoft.Json;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Storage;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local;

public abstract class EditsInfoStoreBase<T> where T:new()
{
    /// <summary>
    /// Null when no user is signed in; Save and Load pass it on as is.
    /// </summary>
    private string _fileName;

    private readonly IStorageManager _storageManager;
    private readonly IUserContext _userContext;

    protected abstract string FileExtension { get; }

    /// <summary>
    /// Shared with subclasses; guards the file name switch and the start of loading.
    /// </summary>
    protected readonly object LockObject = new();
    public bool IsLoaded  {get;set;}
    public event Action UserDataLoaded;

    protected EditsInfoStoreBase(IStorageManager storageManager, IUserContext userContext)
    {
        _storageManager = storageManager ?? throw new ArgumentNullException(nameof(storageManager));
        _userContext = userContext;
        userContext.Changed += UserContextChanged;
        // Runs once in the constructor, so a signed-in user's file starts loading at once.
        UserContextChanged();
    }

    private void UserContextChanged()
    {
        // Cleared before the new file is read so callers see the data as not ready.
        IsLoaded = false;

        if (_userContext.Current?.UserName != null)
        {
            lock (LockObject)
            {
                _fileName = $"{_userContext.Current.UserName}.{FileExtension}";
                // Load runs without being awaited, so UserDataLoaded is raised only when it has
                // finished; IsLoaded flips only when it completes without faulting.
                Load().ContinueWith(t => { try { t.GetAwaiter().GetResult(); IsLoaded = true; } finally { UserDataLoaded?.Invoke(); } }).Forget((Exception e) => Log.Error(e, "Failed to load edits info"));
            }
        }
        else
        {
            lock (LockObject)
            {
                _fileName = null;
            }

            // Raised right away when no user is signed in.
            UserDataLoaded?.Invoke();
        }
    }

    protected internal void Save()
    {
        var content = JsonConvert.SerializeObject(EditsInfo);
        _storageManager.SaveData(_fileName, content);
    }

    protected internal async Task Load()
    {
        // Reset to an empty T before reading, so a missing or unreadable file leaves empty data
        // rather than the previous user's.
        EditsInfo = new T();
        if (!_storageManager.Exists(_fileName))
        {
            Log.Logger.Information("EditsInfo storage not found, initializing...", _fileName);
            await OnInit();
            return;
        }

        try
        {
            string content = _storageManager.LoadData(_fileName);
            EditsInfo = JsonConvert.DeserializeObject<T>(content);

            await PruneEdits();
        }
        catch (Exception ex)
        {
            // Read, parse and prune failures are only logged and Load finishes normally, so
            // IsLoaded still becomes true, with whatever EditsInfo holds.
            Log.Logger.Warning(ex, "Cannot load from Storage. Failed to read contents");
        }
    }

    /// <summary>
    /// Runs only after an existing file was read and parsed.
    /// </summary>
    protected virtual Task PruneEdits()
    {
        return Task.CompletedTask;
    }

    protected virtual Task OnInit()
    {
        return Task.CompletedTask;
    }

    public T EditsInfo { get; set; }
}
