/*
 * Copies values from query result rows into objects by reflection, matching public instance
 * properties to columns named by DataColumnNameAttribute. The table overload creates one object
 * per row and fills it through the row overload. It adds the object to the result and only then
 * invokes the optional callback, so the callback sees an object already in the list. The row
 * overload converts each raw field according to the property's type.
 */
using CalsaNix;
using System.Collections.Generic;
using System.Reflection;
using Pelberia.VideoExpress.Model.Models.Attributes;
using System.Linq;
using System;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public class GenericMapper
    {
        public static List<T> Map<T>(MDataTable source, Action<T> update = null) where T : new()
        {
            var target = new List<T>();
            foreach (MDataRow row in source.Rows)
            {
                var instance = new T();
                Map(row, instance);
                target.Add(instance);
                update?.Invoke(instance);
            }
            return target;
        }

        public static bool Map<T>(MDataRow source, T target) where T : new()
        {
            // Properties are looked up again for every row, from the runtime type of target rather
            // than from T.
            var targetProperties = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var targetProperty in targetProperties)
            {
                var customAttribute = targetProperty.GetCustomAttributes(false).OfType<DataColumnNameAttribute>().FirstOrDefault();

                // If the target property is type of MDataRow then all of source row should be assigned to that property
                if (targetProperty.PropertyType == typeof(MDataRow))
                {
                    // A property of type MDataRow receives the whole source row, whether or not it
                    // carries a column attribute.
                    targetProperty.SetValue(target, source);
                    continue;
                }

                // If the target property has no column name then skip it
                if (customAttribute == null)
                    continue;

                var sourcePropertyName = customAttribute.Value;

                // A missing column is skipped, so the property keeps its constructor default.
                if (!source.TryGetField(sourcePropertyName, out object sourceRaw))
                    continue;

                if (targetProperty.PropertyType == typeof(string))
                {
                    // Only string assignment swallows exceptions; failures in the other branches
                    // reach the caller.
                    try
                    {
                        targetProperty.SetValue(target, $"{sourceRaw ?? ""}");
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (targetProperty.PropertyType == typeof(bool))
                {
                    // Convert.ToBoolean accepts "True" or "false" and numbers, where nonzero is
                    // true. A string such as "1" throws FormatException.
                    if (sourceRaw == null)
                        targetProperty.SetValue(target, false);
                    else if (sourceRaw is bool)
                        targetProperty.SetValue(target, sourceRaw);
                    else if (sourceRaw is byte)
                    {
                        var byteValue = (byte)sourceRaw;
                        targetProperty.SetValue(target, byteValue != 0);
                    }
                    else
                        targetProperty.SetValue(target, Convert.ToBoolean(sourceRaw));
                }
                else if (targetProperty.PropertyType == typeof(int))
                {
                    // Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
                    // Numeric strings such as "12" also convert.
                    if (sourceRaw == null)
                        targetProperty.SetValue(target, 0);
                    else
                        targetProperty.SetValue(target, Convert.ToInt32(sourceRaw));
                }
                else if (targetProperty.PropertyType == typeof(uint))
                {
                    // A negative value makes Convert.ToUInt32 throw OverflowException.
                    if (sourceRaw == null)
                        targetProperty.SetValue(target, (uint)0);
                    else
                        targetProperty.SetValue(target, Convert.ToUInt32(sourceRaw));
                }
                else if (targetProperty.PropertyType == typeof(double))
                {
                    if (sourceRaw == null)
                        targetProperty.SetValue(target, 0);
                    else
                        targetProperty.SetValue(target, Convert.ToDouble(sourceRaw));
                }
                else
                {
                    // Null becomes the type's default value. A non-null raw value is assigned
                    // unconverted, so its runtime type must already fit the property.
                    if (sourceRaw == null)
                    {
                        if (targetProperty.PropertyType.IsValueType)
                            targetProperty.SetValue(target, Activator.CreateInstance(targetProperty.PropertyType));
                        else
                            targetProperty.SetValue(target, null);
                    }
                    else
                        targetProperty.SetValue(target, sourceRaw);
                }
            }

            // Always returns true; problems surface only as exceptions.
            return true;
        }
    }
}
