/*
 * Base class for per-sport providers: Extend stores the host and then calls the subclass's Setup,
 * so DataHost is set before any Setup code reads through it. The SafeConvert helpers turn raw
 * metadata objects into nullable values, returning null when the input is null or when the
 * conversion throws, so one malformed field yields a missing value instead of an exception.
 */
using System;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Sport
{
    public abstract class SportContentProvider : ISportsContent, IPlaylistViewColumnSelectorSource
    {
        public abstract string Sport { get; }
        /// <summary>
        /// Defaults to an empty array; subclasses override it to list property names.
        /// </summary>
        public virtual string[] TagBasedPropertyNames { get; } = new string[] { };

        protected ISportsContentHost DataHost { get; private set; }

        protected abstract void Setup();

        public void Extend(ISportsContentHost dataHost)
        {
            DataHost = dataHost;
            // Setup must run after the assignment because subclass implementations read their
            // values through DataHost.
            Setup();
        }

        public virtual void Refresh()
        {

        }
        public int? SafeConvertToInt32(object value)
        {
            try
            {
                if (value != null)
                {
                    // Strings such as "abc" or numbers outside the Int32 range throw here and come
                    // back as null.
                    return Convert.ToInt32(value);
                }
            }
            catch
            { }

            return null;
        }

        public uint? SafeConvertToUInt32(object value)
        {
            try
            {
                if (value != null)
                {
                    return Convert.ToUInt32(value);
                }
            }
            catch
            { }

            return null;
        }

        public uint? SafeConvertDecimalToUInt32(object value)
        {
            try
            {
                if (value != null)
                {
                    // Going through decimal with the invariant culture lets a string such as "1.6"
                    // be accepted; the decimal-to-uint step then rounds it to 2, while a value
                    // such as "-3" overflows and yields null.
                    return Convert.ToUInt32(Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch
            { }

            return null;
        }

        public bool? SafeConvertToBool(object value)
        {
            try
            {
                if (value != null)
                {
                    // A string must read "True" or "False" in any case; "1" or "yes" throws and
                    // yields null, while a numeric 0 gives false.
                    return Convert.ToBoolean(value);
                }
            }
            catch
            { }

            return null;
        }
        protected double? SafeConvertToDouble(object value)
        {
            try
            {
                if (value != null)
                {
                    // The invariant culture means "12.5" parses as 12.5 whatever the user's
                    // locale.
                    return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            { }

            return null;
        }

        public DateTime? SafeConvertToDateTime(object value)
        {
            try
            {
                if (value != null)
                {
                    return Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            { }

            return null;
        }
    }
}
