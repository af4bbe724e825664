/*
 * Builds a query string by appending name=value& pairs to a base address, then trims the trailing
 * separator on Build.
 */
using System;
using System.Text;

namespace TelvaRia.Core.Services;

public class UrlStringBuilder
{
    private readonly StringBuilder _builder;

    public UrlStringBuilder(string baseUrl)
    {
        _builder = new StringBuilder(baseUrl);
    }

    public UrlStringBuilder AddSeasonId(uint seasonId)
    {
        AddParameter("iSeasonID", seasonId);

        return this;
    }

    public UrlStringBuilder AddCompetition(uint competition)
    {
        AddParameter("iGameSubTypeID", competition);

        return this;
    }

    public UrlStringBuilder AddTeamId(uint teamId)
    {
        AddParameter("iTeamID", teamId);

        return this;
    }

    public UrlStringBuilder AddPlayerId(uint playerId)
    {
        AddParameter("iPlayerID", playerId);

        return this;
    }

    public UrlStringBuilder AddOffensive(bool offensive)
    {
        // Booleans are sent as 1 or 0, e.g. AddOffensive(true) appends offensive=1&.
        AddParameter("offensive", BoolToInt(offensive));

        return this;
    }

    public UrlStringBuilder AddPerGame(bool perGame)
    {
        AddParameter("pergame", BoolToInt(perGame));

        return this;
    }

    public string Build()
    {
        // An empty base with no parameters is rejected.
        if (_builder.Length == 0)
        {
            throw new InvalidOperationException("Url is empty");
        }

        string url = _builder.ToString();
        // Removes one trailing ? or &. For example, a base ending in ? plus AddSeasonId(5) and
        // AddTeamId(7) gives base?iSeasonID=5&iTeamID=7, and a bare base ending in ? loses the ?.
        if (url.EndsWith("?") || url.EndsWith("&"))
        {
            return url.Remove(_builder.Length - 1, 1);
        }

        return url;
    }

    /// <summary>
    /// Every parameter adds its own &amp; separator; no ? is ever inserted, so the base address has
    /// to supply it.
    /// </summary>
    private void AddParameter(string name, object value)
    {
        _builder.Append($"{name}={value}&");
    }

    private int BoolToInt(bool value)
    {
        return value ? 1 : 0;
    }
}
