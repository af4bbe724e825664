// Stand-in of the basketball report service's expression language, as TelvaRia's report builders write it
// (118 DataFilterStringExpression, 117 ReportExpressionsFactory and ExpressionsBatchBuilder): comparisons
// "field op value" with eq, ne, lt, gt, lte, gte, in, nin and all ("[a,b]" lists), joined by "and" and "or",
// parentheses, "match(list, condition)" over a list of sub-documents, and a closing "group a, b" clause. Fields are
// read from a flat view of each record; a field holding a list matches when one of its items does ("plays.0"
// names the list's first item), and a missing field compared with true or false reads as false.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

/// <summary>
/// Parse builds the whole filter in one pass. It is a recursive descent over the token list in
/// which ParseOr calls ParseAnd, which calls ParseTerm, so "and" binds tighter than "or". Each term
/// becomes a closure over its field, operator and parsed value. An unknown operator, a missing ")"
/// or leftover tokens throw FormatException during Parse, not when a record is tested. Values match
/// as numbers, as flags, or as strings compared without case, so a number never equals a string,
/// and lt, gt, lte and gte only match numbers.
/// </summary>
public sealed class PossessionQuery
{
    private readonly List<string> tokens;
    private int position;

    private PossessionQuery(string text)
    {
        tokens = Tokenize(text ?? "");
    }

    /// <summary>The condition a record must meet (every record where the expression has none).</summary>
    public Func<JObject, bool> Filter { get; private set; } = _ => true;

    /// <summary>The fields of the group clause, in its order.</summary>
    public IReadOnlyList<string> Groups { get; private set; } = Array.Empty<string>();

    public static PossessionQuery Parse(string text)
    {
        var query = new PossessionQuery(text);
        if (query.Peek() is { } first && !query.Is(first, "group"))
        {
            query.Filter = query.ParseOr();
        }
        if (query.Peek() is { } word && query.Is(word, "group"))
        {
            query.Next();
            var groups = new List<string> { query.Next() };
            while (query.Peek() == ",")
            {
                query.Next();
                groups.Add(query.Next());
            }
            query.Groups = groups;
        }
        if (query.Peek() is { } rest)
        {
            throw new FormatException($"Unexpected '{rest}' in the expression.");
        }
        return query;
    }

    /// <summary>The values of a field in a record: the items of a list, one value, or none.</summary>
    public static IEnumerable<JToken> Values(JObject record, string field)
    {
        var parts = field.Split('.');
        var value = record.GetValue(parts[0], StringComparison.OrdinalIgnoreCase);
        if (parts.Length > 1)
        {
            value = value is JArray list && int.TryParse(parts[1], out var index) && index >= 0 && index < list.Count ? list[index] : null;
        }
        return value switch
        {
            null => Enumerable.Empty<JToken>(),
            JArray items => items,
            _ when value.Type == JTokenType.Null => Enumerable.Empty<JToken>(),
            _ => new[] { value },
        };
    }

    private static List<string> Tokenize(string text)
    {
        var result = new List<string>();
        for (var i = 0; i < text.Length;)
        {
            var c = text[i];
            if (char.IsWhiteSpace(c))
            {
                i++;
            }
            else if ("()[],".Contains(c))
            {
                result.Add(c.ToString());
                i++;
            }
            else
            {
                var start = i;
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && !"()[],".Contains(text[i]))
                {
                    i++;
                }
                result.Add(text[start..i]);
            }
        }
        return result;
    }

    private string Peek() => position < tokens.Count ? tokens[position] : null;

    private string Next() => position < tokens.Count ? tokens[position++] : throw new FormatException("The expression ends too soon.");

    private bool Is(string token, string word) => string.Equals(token, word, StringComparison.OrdinalIgnoreCase);

    private void Expect(string token)
    {
        if (Next() != token)
        {
            throw new FormatException($"'{token}' expected in the expression.");
        }
    }

    private Func<JObject, bool> ParseOr()
    {
        var parts = new List<Func<JObject, bool>> { ParseAnd() };
        while (Peek() is { } word && Is(word, "or"))
        {
            Next();
            parts.Add(ParseAnd());
        }
        return parts.Count == 1 ? parts[0] : record => parts.Any(p => p(record));
    }

    private Func<JObject, bool> ParseAnd()
    {
        var parts = new List<Func<JObject, bool>> { ParseTerm() };
        while (Peek() is { } word && Is(word, "and"))
        {
            Next();
            parts.Add(ParseTerm());
        }
        return parts.Count == 1 ? parts[0] : record => parts.All(p => p(record));
    }

    private Func<JObject, bool> ParseTerm()
    {
        var token = Next();
        if (token == "(")
        {
            var inner = ParseOr();
            Expect(")");
            return inner;
        }
        if (Is(token, "match") && Peek() == "(")
        {
            Next();
            var list = Next();
            Expect(",");
            var condition = ParseOr();
            Expect(")");
            return record => Values(record, list).OfType<JObject>().Any(condition);
        }
        var field = token;
        var op = Next().ToLowerInvariant();
        var value = ParseValue();
        return op switch
        {
            "eq" => record => Of(record, field, value).Any(v => Same(v, value)),
            "ne" => record => !Of(record, field, value).Any(v => Same(v, value)),
            "lt" => record => Of(record, field, value).Any(v => Order(v, value) < 0),
            "gt" => record => Of(record, field, value).Any(v => Order(v, value) > 0),
            "lte" => record => Of(record, field, value).Any(v => Order(v, value) <= 0),
            "gte" => record => Of(record, field, value).Any(v => Order(v, value) >= 0),
            "in" => record => Of(record, field, value).Any(v => Items(value).Any(i => Same(v, i))),
            "nin" => record => !Of(record, field, value).Any(v => Items(value).Any(i => Same(v, i))),
            "all" => record => Items(value).All(i => Of(record, field, value).Any(v => Same(v, i))),
            _ => throw new FormatException($"Unknown operator '{op}' in the expression."),
        };
    }

    private JToken ParseValue()
    {
        var token = Next();
        if (token == "[")
        {
            var items = new JArray();
            while (Peek() != "]")
            {
                items.Add(ParseValue());
                if (Peek() == ",")
                {
                    Next();
                }
            }
            Next();
            return items;
        }
        if (Is(token, "oid") && Peek() == "(")
        {
            Next();
            var id = Next();
            Expect(")");
            return new JValue(id);
        }
        if (Is(token, "true") || Is(token, "false"))
        {
            return new JValue(Is(token, "true"));
        }
        if (long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole))
        {
            return new JValue(whole);
        }
        if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
        {
            return new JValue(number);
        }
        return new JValue(token);
    }

    // A field's values; a missing field compared with a flag reads as false.
    private static IEnumerable<JToken> Of(JObject record, string field, JToken value)
    {
        var values = Values(record, field).ToList();
        return values.Count == 0 && Items(value).Any(i => i.Type == JTokenType.Boolean) ? new[] { new JValue(false) } : values;
    }

    private static IEnumerable<JToken> Items(JToken value) => value is JArray list ? list : new[] { value };

    private static bool Same(JToken a, JToken b)
    {
        if (IsNumber(a) && IsNumber(b))
        {
            return (double)a == (double)b;
        }
        if (a.Type == JTokenType.Boolean && b.Type == JTokenType.Boolean)
        {
            return (bool)a == (bool)b;
        }
        return a.Type == JTokenType.String && b.Type == JTokenType.String && string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
    }

    private static int? Order(JToken a, JToken b) => IsNumber(a) && IsNumber(b) ? ((double)a).CompareTo((double)b) : null;

    private static bool IsNumber(JToken token) => token.Type is JTokenType.Integer or JTokenType.Float;
}
