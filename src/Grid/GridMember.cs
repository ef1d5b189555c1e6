using System.Collections;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace Pelremex.Component.Basic.Grid;

/// <summary>
/// Miembro (propiedad o columna de un <see cref="Dictionary{TKey,TValue}"/>) de un item del
/// grid: su ruta, su tipo y un delegado de acceso al valor.
/// </summary>
internal sealed record GridMember<TItem>(string Path, Type Type, Func<TItem, object?> Get)
{
    /// <summary>Tipo base (sin nullable).</summary>
    public Type UnderlyingType { get; } = Nullable.GetUnderlyingType(Type) ?? Type;
}

/// <summary>
/// Resuelve rutas de propiedades (<c>Status.Name</c>) sobre cualquier <c>TItem</c>: explora el
/// tipo por reflexión y arma un delegado de acceso por ruta, cacheado. Los items que son
/// <see cref="IDictionary{TKey,TValue}"/> resuelven la ruta como columna directa.
/// </summary>
internal static class GridAccessor<TItem>
{
    /// <summary>
    /// One cache per TItem, keyed by the exact path; failed lookups are stored as null too, so bad
    /// paths are not rebuilt.
    /// </summary>
    private static readonly ConcurrentDictionary<string, GridMember<TItem>> Cache = new(StringComparer.Ordinal);

    private static readonly MethodInfo CreateTypedMethod = typeof(GridAccessor<TItem>)
        .GetMethod(nameof(CreateTyped), BindingFlags.Static | BindingFlags.NonPublic)!;

    /// <summary>
    /// Miembro de una ruta (cacheado); <c>null</c> si no existe o si la ruta es inválida.
    /// </summary>
    public static GridMember<TItem>? Get(string? path)
        => string.IsNullOrWhiteSpace(path) ? null : Cache.GetOrAdd(path, static p => Build(p)!);

    /// <summary>
    /// Ruta vuelta de una expresión de acceso (<c>x =&gt; x.Status.Name</c> → <c>Status.Name</c>);
    /// <c>null</c> si no es un acceso puro de propiedades.
    /// </summary>
    public static string? GetPath(LambdaExpression? expression)
    {
        var body = expression?.Body;

        // A Convert node appears when a value-type property is boxed to object, e.g. x =>
        // (object)x.Age.
        if (body is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } conv)
        {
            body = conv.Operand;
        }

        var segments = new Stack<string>();

        while (body is MemberExpression { Member.Name: var name } member)
        {
            segments.Push(name);
            body = member.Expression;
        }

        // Only a chain ending at the lambda parameter counts; method calls or captured values give
        // null.
        return body is ParameterExpression && segments.Count > 0
            ? string.Join('.', segments)
            : null;
    }

    private static GridMember<TItem>? Build(string path)
    {
        // Dictionary rows have no static type per key, so the member is typed object and a missing
        // key reads as null.
        if (typeof(IDictionary<string, object?>).IsAssignableFrom(typeof(TItem)) || typeof(IDictionary<string, object>).IsAssignableFrom(typeof(TItem)))
        {
            return new GridMember<TItem>(path, typeof(object), item
                => item is IDictionary<string, object?> row && row.TryGetValue(path, out var v) ? v : null);
        }

        var type = typeof(TItem);
        Func<object, object?>? chain = null;

        foreach (var segment in path.Split('.'))
        {
            var property = type.GetProperty(segment, BindingFlags.Public | BindingFlags.Instance);

            if (property is null)
            {
                return null;
            }

            var step = CreateGetter(property);
            var previous = chain;
            // A null anywhere in the chain stops it: "Status.Name" gives null when Status is null
            // rather than throwing.
            chain = previous is null ? step : value => previous(value) is { } inner ? step(inner) : null;
            type = property.PropertyType;
        }

        var finalGetter = chain!;

        return new GridMember<TItem>(path, type, item => item is null ? null : finalGetter(item));
    }

    /// <summary>
    /// Delegado de acceso a <c>Func&lt;object, object&gt;</c>: el getter de la propiedad se
    /// invoca por un delegado tipado en lugar de por <c>PropertyInfo.GetValue</c>. Cae al
    /// reflection-invoker si la propiedad no es accesible (p.ej. getter privado).
    /// </summary>
    private static Func<object, object?> CreateGetter(PropertyInfo property)
    {
        var getMethod = property.GetGetMethod();

        // Value-type declarers fall back to reflection because CreateTyped requires TDeclaring to
        // be a class.
        if (getMethod is null || getMethod.IsStatic || property.DeclaringType is null || property.DeclaringType.IsValueType)
        {
            return property.GetValue;
        }

        // If building the typed delegate throws, the property is read through reflection instead.
        try
        {
            return (Func<object, object?>)CreateTypedMethod
                .MakeGenericMethod(property.DeclaringType, property.PropertyType)
                .Invoke(null, [getMethod])!;
        }
        catch
        {
            return property.GetValue;
        }
    }

    /// <summary>
    /// Called only through reflection from CreateGetter; the typed delegate avoids boxing the call
    /// through PropertyInfo.GetValue.
    /// </summary>
    private static Func<object, object?> CreateTyped<TDeclaring, TProperty>(MethodInfo getMethod) where TDeclaring : class
    {
        var typed = getMethod.CreateDelegate<Func<TDeclaring, TProperty?>>();

        return value => typed((TDeclaring)value);
    }
}
