/*
 * Joins an exception's message with those of all its inner exceptions.
 */
using System.Text;

namespace Pelberia.Client.Data.Extensions
{
    public static class ReactiveExtensions
    {
        public static string GetMessageRecursive(this System.Exception ex)
        {
            if (ex == null)
                return string.Empty;

            // A lone exception returns its bare message. A chain adds "; " before each message, so
            // outer "A" with inner "B" gives "; A; B".
            if (ex.InnerException == null)
                return ex.Message;

            var sb = new StringBuilder();
            var e = ex;
            do
            {
                sb.AppendFormat("; {0}", e.Message);
                e = e.InnerException;
            } while (e != null);

            return sb.ToString();
        }
    }
}
