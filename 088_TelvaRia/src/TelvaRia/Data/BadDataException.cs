/*
 * An exception whose message has two lines: "Bad data.", then "Parameter name:" followed by the
 * given name and a period.
 */
using System.Text;

namespace TelvaRia.Data
{
	public class BadDataException : Exception
	{
		public BadDataException(string paramName) : base(CreateMessage(paramName))
		{
		}

		private static string CreateMessage(string paramName)
		{
			var message = new StringBuilder();
			message.AppendLine("Bad data.");
			message.Append($"Parameter name: {paramName}.");
			return message.ToString();
		}
	}
}
