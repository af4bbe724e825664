/*
 * Converts Index to and from JSON with one shared set of Newtonsoft settings: enums as strings,
 * plus custom converters for video sources, dictionaries, playlist types and assets. PlaylistType
 * values are polymorphic and are resolved through TypeByTypeKeyResolver. It maps each
 * TypeKeyAttribute key found on a concrete type in the PlaylistType assembly to that type and
 * back, so the converter can write a key and later recreate the matching class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Splat;
using Pelberia.Client.Serialization;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Content.Export;

public static class HeaderExt
{
	/// <summary>
	/// Empty settings handed to the playlist and asset converters, kept separate from the outer
	/// settings.
	/// </summary>
	private static readonly JsonSerializerSettings _jsonInnerSettings = new();

	private static readonly JsonSerializerSettings _jsonSettings = new()
	{
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
		Converters = new List<JsonConverter>
		{
			new StringEnumConverter(),
			new VideoSourceConverter(),
			new DictionaryConverter(),
			new PlaylistTypeConverter(_jsonInnerSettings),
			new AssetConverter(_jsonInnerSettings),
		}
	};

	public static Index AsIndex(this string value)
	{
		return JsonConvert.DeserializeObject<Index>(value, _jsonSettings);
	}
	
	public static string AsJson(this Index value)
	{
		return JsonConvert.SerializeObject(value, _jsonSettings);
	}
}

public class PlaylistTypeConverter : Pelberia.Client.Serialization.JsonCreationConverter<PlaylistType>
{
	public PlaylistTypeConverter(JsonSerializerSettings settings) : base(new TypeByTypeKeyResolver<PlaylistType>([typeof(PlaylistType).Assembly]), settings) { }
}

public class TypeByTypeKeyResolver<T> : ITypeResolver<T>
{
	private readonly Dictionary<string, Type> _types;
	private readonly Dictionary<Type, string> _typeKeys;

	public TypeByTypeKeyResolver(IEnumerable<Assembly> typeHolders)
	{
		_types = typeHolders
			.SelectMany(SelectTypes)
			.ToDictionary(e => e.Key, e => e.Value);
		_typeKeys = _types.ToDictionary(e => e.Value, e => e.Key);
	}

	public T CreateInstance(string key)
	{
		if (_types.TryGetValue(key, out var type))
			return (T)Activator.CreateInstance(type);
		
		// Fallback for keys that are type names: the simple or full name of any keyed type is
		// accepted.
		var vmType = _types.Values.FirstOrDefault(vt => vt.Name == key || vt.FullName == key);
		if (vmType != null)
			return (T)Activator.CreateInstance(vmType);
		
		throw new InvalidOperationException($"Unable to find type {key}");
	}

	public string TypeToKey(T value)
	{
		if (_typeKeys.TryGetValue(value.GetType(), out var key))
			return key;

		throw new InvalidOperationException($"Unable to find TypeKeyAttribute for {value.GetType()}");
	}

	private static IEnumerable<KeyValuePair<string, Type>> SelectTypes(Assembly assembly)
	{
		return assembly.GetTypes()
			.Where(t => !t.IsAbstract)
			.Select(t => new KeyValuePair<string, Type>(t.GetCustomAttribute<TypeKeyAttribute>()?.TypeKey, t))
			.Where(v => v.Key != null);
	}
}
