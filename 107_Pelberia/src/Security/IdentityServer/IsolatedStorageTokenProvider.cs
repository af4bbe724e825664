/*
 * Keeps the refresh token in isolated storage with an in-memory cache. The first read loads the
 * file, or gives an empty string when the file is missing or unreadable. Each assignment that
 * changes the value writes the file, or deletes it when the value is empty.
 */
# nullable disable

using Pelberia.Data.IsolatedStorage;

namespace Pelberia.Security.IdentityServer;

public class IsolatedStorageTokenProvider : ITokenProvider
{
    /// <summary>
    /// Null only until the first read or write; after that it is never null.
    /// </summary>
    string _cachedToken;

    public string RefreshToken
    {
        get
        {
            if (_cachedToken == null)
            {
                _cachedToken = TryToReadToken();
            }
            return _cachedToken;
        }
        set
        {
            // Null is stored as empty, so assigning null or empty deletes the file, and an
            // unchanged value skips storage access.
            value ??= string.Empty;
            if (_cachedToken == value)
                return;

            _cachedToken = value;
            TryToSaveToken(value);
        }
    }

    protected virtual string FileName => "RefreshToken";

    private string TryToReadToken()
    {
        try
        {
            // Any read failure is swallowed and treated as no token.
            if (IsolatedStorageManager.Exists(FileName))
            {
                return IsolatedStorageManager.LoadData(FileName);
            }
        }
        catch { } // ignore

        return string.Empty;
    }

    private void TryToSaveToken(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            IsolatedStorageManager.Delete(FileName);
        }
        else
        {
            IsolatedStorageManager.SaveData(FileName, value);
        }
    }
}
