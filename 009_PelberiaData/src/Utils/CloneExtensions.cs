/*
 * Deep-copies an object by serializing it to JSON with Newtonsoft and reading it back, returning
 * default for a null source.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelberia.Data.Utils
{
	public static class CloneExtensions
	{
		public static T? CloneJson<T>(this T? source, IList<JsonConverter>? converters = null)
		{
			if (ReferenceEquals(source, null))return default(T);

			// Replace builds fresh collections instead of adding to constructor-filled ones, and
			// non-public default constructors are allowed; Auto type names on both sides keep
			// derived runtime types. Converters apply only when reading.
			var readSettings = new JsonSerializerSettings
							   {
								   TypeNameHandling = TypeNameHandling.Auto,
								   ObjectCreationHandling = ObjectCreationHandling.Replace,
								   ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
								   Converters = converters,
							   };

			var writeSettings = new JsonSerializerSettings
								{
									TypeNameHandling = TypeNameHandling.Auto,
								};

			var json = JsonConvert.SerializeObject(source, writeSettings);

			return JsonConvert.DeserializeObject<T>(json, readSettings);
		}
	}
}
