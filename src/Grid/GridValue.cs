using System.Globalization;

namespace Pelremex.Component.Basic.Grid;

/// <summary>
/// Comparación, normalización de texto y formato para valores arbitrarios del grid (filtrado,
/// opciones y ordenamiento). Numérica cuando los dos valores son numéricos, por
/// <see cref="IComparable"/> cuando son del mismo tipo y como texto para lo demás; los
/// <see cref="System.Text.Json.JsonElement"/> se desenvuelven antes de comparar.
/// </summary>
internal static class GridValue
{
    public static readonly IComparer<object?> Comparer = Comparer<object?>.Create((x, y) =>
    {
        x = GridFilter.Unwrap(x);
        y = GridFilter.Unwrap(y);

        // Unwrapping happens first so a JsonElement and its CLR value compare as equal.
        if (ReferenceEquals(x, y))
        {
            return 0;
        }

        // Nulls sort before every non-null value.
        if (x is null)
        {
            return -1;
        }

        if (y is null)
        {
            return 1;
        }

        // Mixed numeric types compare by value, so int 2 and double 2.0 are equal; NaN and
        // infinity are excluded by IsNumber. A float or double compares as double, which holds
        // values beyond decimal's range.
        if (IsNumber(x) && IsNumber(y))
        {
            return x is float or double || y is float or double
                ? Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture))
                : Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
        }

        // Different non-numeric types compare by their culture-sensitive text, so the order
        // follows the current culture.
        return x is IComparable comparable && x.GetType() == y.GetType()
            ? comparable.CompareTo(y)
            : string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
    });

    private static bool IsNumber(object value) => value switch
    {
        byte or sbyte or short or ushort or int or uint or long or ulong or decimal => true,
        double d => !double.IsNaN(d) && !double.IsInfinity(d),
        float f => !float.IsNaN(f) && !float.IsInfinity(f),
        _ => false
    };

    /// <summary>
    /// Texto canónico del valor para filtrar y para las opciones: invariante y estable (fechas
    /// en ISO, decimales con punto) para que el mismo valor dé siempre la misma clave.
    /// </summary>
    public static string? ToFilterText(object? value)
        => GridFilter.Unwrap(value) switch
           {
               null => null,
               DateTime dateTime => dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
               DateTimeOffset dateTimeOffset => dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
               DateOnly dateOnly => dateOnly.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
               TimeOnly timeOnly => timeOnly.ToString("HH:mm", CultureInfo.InvariantCulture),
               IFormattable formattable and (float or double or decimal) => formattable.ToString(null, CultureInfo.InvariantCulture),
               var other => other.ToString()
           };

    /// <summary>
    /// Texto de una celda bajo un formato de columna: aplica <c>ToString(format)</c> con la
    /// cultura actual cuando el valor es formateable; si no, el texto del valor sin formato.
    /// </summary>
    public static string? ToDisplayText(object? value, string? format)
        => GridFilter.Unwrap(value) switch
           {
               null => null,
               IFormattable formattable when !string.IsNullOrEmpty(format) => formattable.ToString(format, CultureInfo.CurrentCulture),
               var other => other.ToString()
           };
}
