using System.Linq.Expressions;
using System.Reflection;

namespace Pelberia.Client;

/// <summary>
/// Reflection helpers that read and write members by name or dotted path. Segments are split on
/// '.', and each is looked up as a public instance property of the current value's runtime type.
/// </summary>
public static class ObjectExtensions
{
    public static T CastTo<T>(this object obj) => (T)obj;

    public static bool EqualsWithNullCheck<T>(this T thisObj, T otherObj)
    {
        if (thisObj == null)
        {
            return otherObj == null;
        }
        return thisObj.Equals(otherObj);
    }

    /// <summary>
    /// Any exception from the lookup is swallowed and defaultValue returned, including a missing
    /// member with no indexer.
    /// </summary>
    public static object? GetPropertyValue(this object? obj, string? path, object? defaultValue = default)
    {
        try
        {
            return obj.GetPropertyValue(path, throwsOnError: true);
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// A value that cannot be cast to T also throws inside the try, so it yields defaultValue too.
    /// </summary>
    public static T? GetPropertyValue<T>(this object? obj, string? path, T? defaultValue = default)
    {
        try
        {
            return (T?)obj.GetPropertyValue(path, throwsOnError: true);
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// A null path, a null obj or an array returns obj itself unchanged. If every segment resolves,
    /// the last value is returned. Otherwise the whole path is tried as a key on obj's "Item"
    /// indexer, e.g. "a.b" looks up dictionary["a.b"].
    /// </summary>
    public static object? GetPropertyValue(this object? obj, string? path, bool throwsOnError)
    {
        // Check the obj and path cause meaningful result
        if (path is null || obj is null or Array)
        {
            return obj;
        }

        // First, assume that the path is referencing properties
        var objectInProperty = obj;
        var succeedInPropertyPath = true;

        // Select is lazy, so each lambda call sees objectInProperty as set by the previous
        // iteration. Materialising the sequence first would resolve every segment against obj.
        foreach (var p in path.Split('.').Select(s => objectInProperty?.GetType().GetProperty(s)))
        {
            if (p == null)
            {
                // Property get failed
                objectInProperty = null;
                succeedInPropertyPath = false;
                break;
            }

            objectInProperty = p.GetValue(objectInProperty);
        }

        // It succeeded without any failure
        if (succeedInPropertyPath)
        {
            return objectInProperty;
        }

        // Otherwise, we want to access the indexer property
        var indexerProperty = obj.GetType().GetProperty("Item");
        if (indexerProperty != null)
        {
            return indexerProperty.GetValue(obj, new object[] { path });
        }

        // If all failed, then consider the situation throwing exception or just return null.
        return throwsOnError ? throw new ArgumentException("Could not find property: " + path + ".") : null;
    }

    public static void SetPropertyValue<T>(this object? obj, string propertyName, T? value, bool throwsOnError = false)
        => obj.SetPropertyValue(propertyName, (object?)value, throwsOnError);

    /// <summary>
    /// Only the segments before the last are walked, and the last one is set on the value reached.
    /// For "Size" the parent list is empty, so the property is set on obj directly.
    /// </summary>
    public static void SetPropertyValue(this object? obj, string propertyPath, object? value, bool throwsOnError = false)
    {
        // First, assume that the path is referencing properties
        var targetObject = obj;
        var succeedInPropertyPath = true;

        var pathArray = propertyPath.Split('.').ToArray();
        var pathParentArray = pathArray.Take(pathArray.Length - 1).ToArray();

        // Lazy like the read path, so each segment is resolved on the value reached by the
        // previous one.
        foreach (var p in pathParentArray.Select(s => targetObject?.GetType().GetProperty(s)))
        {
            if (p == null)
            {
                // Property get failed
                targetObject = null;
                succeedInPropertyPath = false;
                break;
            }

            targetObject = p.GetValue(targetObject);
        }

        // Set the value into the last path
        if (succeedInPropertyPath)
        {
            var valueSettableProperty = targetObject?.GetType().GetProperty(pathArray.Last());
            if (valueSettableProperty != null)
            {
                valueSettableProperty.SetValue(targetObject, value);
                return;
            }
        }

        // If it fails, we want to access the indexer property
        var indexerProperty = obj.GetType().GetProperty("Item");
        if (indexerProperty != null)
        {
            indexerProperty.SetValue(obj, value, new object[] { propertyPath });
            return;
        }

        // If all failed, then consider the situation throwing exception or just return.
        if (throwsOnError)
        {
            throw new ArgumentException("Could not find property: " + propertyPath + ".");
        }
    }

    public static void SetPrivatePropertyValue<T>(this object obj, string propName, T val)
    {
        var t = obj.GetType();

        // Check property existence before passing to the InvokeMember method. If a property doesn't exit, 
        // the internal MissingFieldException will raise, which is not good for the normal usage of
        // your application. Throwing an ArgumentException is quite favorable than MissingFieldException.
        if (t.GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
            throw new ArgumentOutOfRangeException(nameof(propName), "Property " + propName + " was not found in Type " + obj.GetType().FullName);

        t.InvokeMember(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty, null, obj, new object[] { val });
    }

    /// <summary>
    /// The field is looked up on the compile-time type TObj, not the runtime type. A field declared
    /// only on a derived class is not found when obj is typed as its base.
    /// </summary>
    public static void SetPrivateFieldValue<TObj, TVal>(this TObj obj, string fieldName, TVal val)
    {
        // Gather info about the property we want to set
        // Private fields of a base class are found only on that class, so walk the base types.
        FieldInfo fi = null;
        for (var t = typeof(TObj); fi == null && t != null; t = t.BaseType)
            fi = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        if (fi == null)
            throw new ArgumentOutOfRangeException(nameof(fieldName), "Field " + fieldName + " was not found in Type " + obj.GetType().FullName);

        fi.SetValue(obj, val);
    }

    public static TVal GetPrivateFieldValue<TVal>(this object obj, string fieldName)
    {
        // This one uses the runtime type. GetField does not return private fields declared on a
        // base class.
        var fi = obj.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        if (fi == null)
            throw new ArgumentOutOfRangeException(nameof(fieldName), "Field " + fieldName + " was not found in Type " + obj.GetType().FullName);

        return (TVal)fi.GetValue(obj);
    }

    public static T GetPrivatePropertyValue<T>(this object obj, string propName)
    {
        var t = obj.GetType();

        var pi = t.GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        if (pi == null)
            throw new ArgumentOutOfRangeException(nameof(propName), "Property " + propName + " was not found in Type " + obj.GetType().FullName);

        return (T)pi.GetGetMethod(true).Invoke(obj, null);
    }

    /// <summary>
    /// Retrieves the property name of a strongly typed lambda expression that points to a property
    /// object on an instance.
    /// </summary>
    public static string ResolveProperty<T, TValue>(this object c, Expression<Func<T, TValue>> propertyExpression, out MemberExpression? memberExp)
    {
        memberExp = propertyExpression?.Body as MemberExpression;
        if (memberExp == null && propertyExpression != null)
        {
            // A lambda typed to return object wraps a value-type member in a Convert node, e.g. x
            // => (object)x.Count. The member access is unwrapped from that UnaryExpression.
            var ue = propertyExpression.Body as UnaryExpression;
            memberExp = ue?.Operand as MemberExpression;
        }

        if (memberExp == null)
            throw new NotSupportedException("Invalid lambda. Expected property");

        return memberExp.Member.Name;
    }

    public static TValue? GetValue<TValue>(this object? obj, MemberExpression? member, bool throwsOnError = false)
    {
        // Only properties are read. A field member leaves propInfo null, so the read fails inside
        // the try and returns default unless throwsOnError.
        var propInfo = member.Member as PropertyInfo;

        try
        {
            return (TValue?)propInfo.GetValue(obj);
        }
        catch (Exception)
        {
            if (throwsOnError)
            {
                throw;
            }

            return default(TValue);
        }
    }

    public static void InvokePrivateMethod<T>(this T obj, string methodName, params object?[]? methodParams)
    {

        obj.InvokeMethod(methodName, methodParams, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    public static void InvokePublicInternalMethod<T>(this T obj, string methodName, params object?[]? methodParams)
    {

        obj.InvokeMethod(methodName, methodParams, BindingFlags.Instance | BindingFlags.Public);
    }

    public static void InvokeMethod<T>(this T obj, string methodName, object?[]? methodParams,
        BindingFlags bindingFlags)
    {
        // The method is resolved on the compile-time type T. An overloaded name makes GetMethod
        // throw AmbiguousMatchException.
        var mi = typeof(T).GetMethod(methodName, bindingFlags);

        if (mi == null)
            throw new MissingMethodException(obj.GetType().ToString(), methodName);

        mi.Invoke(obj, methodParams);
    }

    public static object? InvokeExtensionMethod<T>(this T obj, Type extensionClassType, string methodName, Type[] genericTypeArguments, params object[]? methodParams)
    {
        // Matches a method with genericTypeArguments.Length type parameters, a first parameter of
        // type T and one further parameter per methodParams entry. obj is passed as the first
        // argument, followed by methodParams.
        var parameterTypes = new[] { typeof(T) }
            .Concat((methodParams ?? []).Select(p => p?.GetType() ?? typeof(object))).ToArray();
        var method = extensionClassType.GetMethod(methodName, genericTypeArguments.Length, parameterTypes);

        if (method == null)

            throw new MissingMethodException(obj.GetType().ToString(), methodName);

        return method.MakeGenericMethod(genericTypeArguments).Invoke(null, new object[] { obj }.Concat(methodParams).ToArray());
    }

    /// <summary>
    /// Gets the properties of the specified target object. This method is useful for when you need
    /// to discover the values of complex properties. For instance getting Nested-MyClass.Name value from the
    /// main object would require you to access MyMainInstance.Nested to get the instance you need. With
    /// this method, you can return a list of objects representing the property chain.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="propertyPath">The property path.</param>
    /// <returns>List of PropertyData</returns>
    public static IEnumerable<PropertyData> GetProperties(this object? obj, string propertyPath)
    {

        // Adds one PropertyData per segment, even for names that do not resolve. Once a value
        // along the chain is null, every later entry has a null Target and IsValid false. A blank
        // path or a null obj gives an empty list.
        var properties = new List<PropertyData>();

        if (obj == null || string.IsNullOrWhiteSpace(propertyPath))
        {
            return properties;
        }

        var lastTarget = obj;

        foreach (var propertyName in propertyPath.Split('.'))
        {
            // look for the property on the last object
            var data = new PropertyData(lastTarget, propertyName);
            properties.Add(data);

            // get value which could be complex object
            lastTarget = data.GetValue();
        }

        return properties;
    }
}
