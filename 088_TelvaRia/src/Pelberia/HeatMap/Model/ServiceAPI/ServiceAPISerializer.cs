/*
 * Converts objects to and from JSON text with Newtonsoft.Json, using a fresh JsonSerializer on
 * each call with type-name handling off, so no type metadata is written or read.
 */
using System.IO;
using System.Text;

using Newtonsoft.Json;

namespace Pelberia.HeatMap.Model.ServiceAPI
{
	public static class ServiceAPISerializer
	{
		public static string Serialize<T>(T obj)
		{
			string json = null;
			var serializer = new JsonSerializer {TypeNameHandling = TypeNameHandling.None, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple};
			using (var textOut = new MemoryStream())
			{
				using (var sw = new StreamWriter(textOut))
				using (JsonWriter jwriter = new JsonTextWriter(sw))
				{
					serializer.Serialize(jwriter, obj);
					jwriter.Flush();
					// Flushing pushes the buffered text into the stream, and the position is
					// rewound so that the reader starts at the first byte.
					textOut.Position = 0;
					using (var sr = new StreamReader(textOut))
					{
						json = sr.ReadToEnd();
					}
				}
			}
			return json;
		}

		public static T Deserialize<T>(string json)
		{
			T result = default(T);
			// A null json makes Encoding.UTF8.GetBytes throw ArgumentNullException.
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
			{
				using (var sr = new StreamReader(stream))
				using (JsonReader jreader = new JsonTextReader(sr))
				{

					var serializer = new JsonSerializer { TypeNameHandling = TypeNameHandling.None, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full };
					result = serializer.Deserialize<T>(jreader);
				}
			}
			return result;
		}
	}
}
