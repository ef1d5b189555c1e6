/*
 * Turns a column filter string into conditions and tests cell values against them. Parse splits
 * the text on '|' into OR-ed parts, and ParseOne maps each part to an operator and one or two
 * operand strings. Matches unwraps JSON values and treats null or empty text as empty. Text
 * operators run on the canonical text from GridValue.ToFilterText, while comparison operators go
 * through Compare, which parses the operand with the value's own type before falling back to text.
 */
using System.Globalization;
using System.Text.Json;

namespace Pelremex.Component.Basic.Grid;

/// <summary>
/// Parser y evaluador del texto del filtro de columna. Soporta los operadores
/// <c>= != &lt;&gt; &lt; &lt;= &gt; &gt;= .. ^ $ !</c>,
/// <c>null</c>, <c>!null</c> y <c>|</c> como OR, e interpreta valores numéricos, decimales, fechas,
/// fechas-hora, booleanos y nulls (inclusive los que llegan como <see cref="JsonElement"/>).
/// </summary>
public static class GridFilter
{
    /// <summary>
    /// Order matters because the first matching prefix wins. Two-character prefixes come before
    /// their one-character starts, so "&gt;=5" yields GreaterOrEqual "5" rather than GreaterThan
    /// "=5", and "!=" is not taken as NotContains.
    /// </summary>
    private static readonly (string Prefix, GridFilterOperator Operator)[] Prefixes =
    {
        (">=", GridFilterOperator.GreaterOrEqual),
        ("<=", GridFilterOperator.LessOrEqual),
        ("!=", GridFilterOperator.NotEquals),
        ("<>", GridFilterOperator.NotEquals),
        (">", GridFilterOperator.GreaterThan),
        ("<", GridFilterOperator.LessThan),
        ("=", GridFilterOperator.Equals),
        ("^", GridFilterOperator.StartsWith),
        ("$", GridFilterOperator.EndsWith),
        ("!", GridFilterOperator.NotContains)
    };

    /// <summary>Interpreta el texto del filtro; vacío → sin condiciones.</summary>
    public static IReadOnlyList<GridFilterCondition> Parse(string? text)
    {
        var conditions = new List<GridFilterCondition>();

        // Null, empty or whitespace-only text gives no conditions, which Matches treats as
        // matching every value.
        if (string.IsNullOrWhiteSpace(text))
        {
            return conditions;
        }

        // Blank segments are skipped, so "a||b" gives two conditions and a lone "|" gives none.
        foreach (var part in text.Split('|'))
        {
            var trimmed = part.Trim();

            if (trimmed.Length == 0)
            {
                continue;
            }

            conditions.Add(ParseOne(trimmed));
        }

        return conditions;
    }

    /// <summary>
    /// Receives an already trimmed, non-empty part. "null" and "!null" are tested before the
    /// prefixes, so "!null" never becomes NotContains "null".
    /// </summary>
    private static GridFilterCondition ParseOne(string t)
    {
        if (t.Equals("null", StringComparison.OrdinalIgnoreCase))
        {
            return new GridFilterCondition(GridFilterOperator.IsNull, null, null);
        }

        if (t.Equals("!null", StringComparison.OrdinalIgnoreCase))
        {
            return new GridFilterCondition(GridFilterOperator.IsNotNull, null, null);
        }

        foreach (var (prefix, op) in Prefixes)
        {
            // A bare prefix is not an operator: ">" falls through and becomes Contains ">". ">="
            // alone fails its own length check but matches ">", giving GreaterThan "=". The
            // operand is trimmed, so "> 5" gives "5".
            if (t.StartsWith(prefix, StringComparison.Ordinal) && t.Length > prefix.Length)
            {
                return new GridFilterCondition(op, t[prefix.Length..].Trim(), null);
            }
        }

        // Prefixes are checked first, so ">1..5" is GreaterThan "1..5". A range needs text on both
        // sides: "1..10" has between = 1 < 3 and gives Between "1", "10", while "..5" and "5.."
        // become Contains.
        var between = t.IndexOf("..", StringComparison.Ordinal);

        if (between > 0 && between < t.Length - 2)
        {
            return new GridFilterCondition(GridFilterOperator.Between, t[..between].Trim(), t[(between + 2)..].Trim());
        }

        return new GridFilterCondition(GridFilterOperator.Contains, t, null);
    }

    /// <summary>
    /// Evalúa el texto del filtro contra un valor (OR entre condiciones; texto vacío → true).
    /// </summary>
    public static bool Matches(object? value, string? text)
    {
        var conditions = Parse(text);

        // Any single matching condition is enough. The text is parsed again on every call.
        return conditions.Count == 0 || conditions.Any(c => Matches(value, c));
    }

    /// <summary>Evalúa una condición contra un valor.</summary>
    public static bool Matches(object? value, GridFilterCondition condition)
    {
        // JSON numbers, strings and booleans become CLR values here, so a JSON number takes the
        // numeric path in Compare.
        value = Unwrap(value);

        // An empty string counts as null, so "null" matches both.
        var empty = value is null || value is string s && s.Length == 0;

        switch (condition.Operator)
        {
            case GridFilterOperator.IsNull:
                return empty;

            case GridFilterOperator.IsNotNull:
                return !empty;

            default:
                // With no value, or no operand, only the negative operators (NotContains and
                // NotEquals) succeed. An empty cell therefore passes "!x" and "<>x" but fails "x",
                // ">1" and ranges.
                if (empty || condition.Value is null)
                {
                    return condition.Operator is GridFilterOperator.NotContains or GridFilterOperator.NotEquals;
                }

                // Contains, StartsWith and EndsWith see this invariant text, so a date is matched
                // on its yyyy-MM-dd HH:mm:ss form and a decimal always with a dot.
                var text = GridValue.ToFilterText(value) ?? string.Empty;

                return condition.Operator switch
                {
                    GridFilterOperator.Contains => text.Contains(condition.Value, StringComparison.OrdinalIgnoreCase),
                    GridFilterOperator.NotContains => !text.Contains(condition.Value, StringComparison.OrdinalIgnoreCase),
                    GridFilterOperator.StartsWith => text.StartsWith(condition.Value, StringComparison.OrdinalIgnoreCase),
                    GridFilterOperator.EndsWith => text.EndsWith(condition.Value, StringComparison.OrdinalIgnoreCase),
                    GridFilterOperator.Between => condition.Value2 is not null
                        && Compare(value!, condition.Value) >= 0 && Compare(value!, condition.Value2) <= 0,
                    _ => Compare(value!, condition.Value) switch
                    {
                        var c when condition.Operator == GridFilterOperator.Equals => c == 0,
                        var c when condition.Operator == GridFilterOperator.NotEquals => c != 0,
                        var c when condition.Operator == GridFilterOperator.GreaterThan => c > 0,
                        var c when condition.Operator == GridFilterOperator.GreaterOrEqual => c >= 0,
                        var c when condition.Operator == GridFilterOperator.LessThan => c < 0,
                        var c when condition.Operator == GridFilterOperator.LessOrEqual => c <= 0,
                        _ => false
                    }
                };
        }
    }

    /// <summary>
    /// Compara el valor contra un texto con el tipo del propio valor (numérica, fecha, fecha-hora,
    /// bool) y, si no aplica, como texto sin distinción de mayúsculas.
    /// </summary>
    private static int Compare(object value, string wanted)
    {
        // Each typed branch returns only when the operand parses as that type. If parsing fails,
        // it breaks to the text comparison below.
        switch (value)
        {
            // Float and double compare as double, so NaN, infinity and values beyond decimal's
            // range compare too; the other numeric types widen to decimal.
            case byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal:
                if (TryNumber(wanted, out var number))
                {
                    return value is float or double
                        ? Convert.ToDouble(value, CultureInfo.InvariantCulture).CompareTo((double)number)
                        : Convert.ToDecimal(value, CultureInfo.InvariantCulture).CompareTo(number);
                }
                break;

            case DateTime dateTime:
                if (TryDate(wanted, out var d))
                {
                    return dateTime.CompareTo(d);
                }
                break;

            case DateTimeOffset dateTimeOffset:
                if (TryDate(wanted, out var ds))
                {
                    // When the operand has no zone it parses with Unspecified kind and is compared
                    // as though it were UTC. When it carries zone information it is converted to
                    // UTC first.
                    return dateTimeOffset.UtcDateTime.CompareTo(ds.Kind == DateTimeKind.Unspecified ? ds : ds.ToUniversalTime());
                }
                break;

            case DateOnly dateOnly:
                // DateOnly tries invariant and then current-culture parsing, while TimeOnly only
                // accepts invariant text.
                if (DateOnly.TryParse(wanted, CultureInfo.InvariantCulture, out var dateOnlyB)
                    || DateOnly.TryParse(wanted, CultureInfo.CurrentCulture, out dateOnlyB))
                {
                    return dateOnly.CompareTo(dateOnlyB);
                }
                break;

            case TimeOnly timeOnly:
                if (TimeOnly.TryParse(wanted, CultureInfo.InvariantCulture, out var timeOnlyB))
                {
                    return timeOnly.CompareTo(timeOnlyB);
                }
                break;

            case bool boolean:
                if (TryBool(wanted, out var b))
                {
                    // bool.CompareTo orders false before true, so ">no" matches only true values.
                    return boolean.CompareTo(b);
                }
                break;
        }

        // Values without a typed branch, and values whose operand did not parse, reach here.
        var text = GridValue.ToFilterText(value) ?? string.Empty;

        // Numeric text compares by value. A string "10" against "9" gives 1 here, whereas the
        // ordinal comparison below would put "10" before "9".
        if (TryNumber(text, out var textNumber) && TryNumber(wanted, out var wantedNumber))
        {
            return textNumber.CompareTo(wantedNumber);
        }

        return string.Compare(text, wanted, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Commas become dots before parsing, so "1,5" reads as 1.5. "1,000" becomes "1.000", which is
    /// 1, not a thousand.
    /// </summary>
    private static bool TryNumber(string text, out decimal number)
        => decimal.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float | NumberStyles.AllowTrailingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number);

    /// <summary>
    /// Invariant parsing is tried first and current-culture parsing second, so a string readable by
    /// both takes the invariant meaning.
    /// </summary>
    private static bool TryDate(string text, out DateTime date)
        => DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date)
           || DateTime.TryParse(text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out date);

    private static bool TryBool(string text, out bool value)
    {
        // Lower-cased before matching, so "SÍ", "Yes" and "TRUE" all read as true. Any other text
        // fails, and Compare then falls back to text.
        switch (text.Trim().ToLowerInvariant())
        {
            case "true" or "sí" or "si" or "yes" or "1":
                value = true;
                return true;
            case "false" or "no" or "0":
                value = false;
                return true;
            default:
                value = false;
                return false;
        }
    }

    /// <summary>
    /// Normaliza un valor: los <see cref="JsonElement"/> se desenvuelven a su valor CLR.
    /// </summary>
    internal static object? Unwrap(object? value)
        => value is JsonElement { ValueKind: JsonValueKind valueKind } element
            ? valueKind switch
              {
                  JsonValueKind.Undefined or JsonValueKind.Null => null,
                  JsonValueKind.Number => element.TryGetInt64(out var i) ? i
                      : element.TryGetDecimal(out var d) ? d
                      : element.GetDouble(),
                  JsonValueKind.String => element.GetString(),
                  JsonValueKind.True => true,
                  JsonValueKind.False => false,
                  _ => element.GetRawText()
              }
            : value;
}
