/*
 * Generic get and set storage with an optional key; Get takes a fallback default value.
 */
using System.Reactive.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Splat;
using static Pelberia.Common.Extensions;

namespace Pelberia.Baseball.Core.Services;

public interface ILocalStorage {
   T Get<T>(T defaultValue = default!, string? key = default);
   void Set<T>(T value, string? key = default);
}
