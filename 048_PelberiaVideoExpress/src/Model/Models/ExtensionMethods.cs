namespace Pelberia.VideoExpress.Model.Models {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;

    public static class ExtensionMethods {
        /// <summary>
        /// Gets a dictionary of safe file names keyed by input name to sanitized, unique output name.
        /// <para>Illegal Windows file name characters are replaced with '_'.</para>
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetSafeFileNames(this IEnumerable<string> fileNames) {
            // Each code in this array is a character to be replaced in file names.
            var invalidFileNameChars = new[] {
                (char)34, (char)60, (char)62, (char)124, (char)0, (char)1, (char)2, (char)3,
                (char)4, (char)5, (char)6, (char)7, (char)8, (char)9, (char)10, (char)11, 
                (char)12, (char)13, (char)14, (char)15, (char)16, (char)17, (char)18, (char)19,
                (char)20, (char)21, (char)22, (char)23, (char)24, (char)25, (char)26, (char)27, 
                (char)28, (char)29, (char)30, (char)31, (char)58, (char)42, (char)63, (char)92, 
                (char)47
            }.Select(x => x).ToArray();
            var safeFileNames = new Dictionary<string, string>();
            var names = new HashSet<string>();
            foreach(var f in fileNames) {
                var fileName = Path.GetFileName(f);
                // A trailing dot is also replaced.
                var pattern = string.Format(@"(\.$)|([{0}])", Regex.Escape(new string(invalidFileNameChars)));
                var safeFileName = Regex.Replace(fileName, pattern, "_");
                // Appends "_" before the extension until the name is unique, e.g. "a.mp4" then
                // "a_.mp4" then "a__.mp4". Uniqueness is case-sensitive.
                while(names.Contains(safeFileName)) {
                    // Rework the file name if it is already being used
                    var name = Path.GetFileNameWithoutExtension(safeFileName);
                    var extension = Path.GetExtension(safeFileName);
                    safeFileName = name + "_" + extension;
                }
                names.Add(safeFileName);
                // Repeated inputs overwrite their earlier entry but still reserve a new name.
                safeFileNames[f] = safeFileName;
            }
            return safeFileNames;
        }

        /// <summary>
        /// Locks the hashset and returns a copy of it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <returns></returns>
        public static HashSet<T> LockAndCopy<T>(this HashSet<T> s) {
            lock(s) {
                return new HashSet<T>(s);
            }
        }

        /// <summary>
        /// Locks the hashset and calls <see cref="HashSet{T}.Remove"/> on it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <param name="x"></param>
        public static void LockAndRemove<T>(this HashSet<T> s, T x) {
            lock (s) {
                if(s.Contains(x)) {
                    s.Remove(x);
                }
            }
        }

        /// <summary>
        /// Removes an item from a dictionary if it exists, locking during operation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <param name="x"></param>
        public static void LockAndRemove<T>(this Dictionary<T, System.DateTime> s, T x) {
            lock (s) {
                if (s.TryGetValue(x, out var _)) {
                    s.Remove(x);
                }
            }
        }

        /// <summary>
        /// Locks the hashset and adds item <paramref name="x"/> to it. If <paramref name="x"/> already exists, then it will return false, otherwise true.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static bool LockAndAdd<T>(this HashSet<T> s, T x) {
            lock(s) {
                if(s.Contains(x)) {
                    return false;
                }
                s.Add(x);
                return true;
            }
        }

        /// <summary>
        /// Adds an item to a dictionary if it doesn't exist or if it was timed out.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <param name="expiration"></param>
        /// <returns></returns>
        public static bool LockAndAdd<T>(this Dictionary<T, System.DateTime> s, T x, TimeSpan? expiration = null) {
            // Re-adds succeed once the stored time is older than the expiration, which defaults to
            // 30 minutes, and refresh that time.
            lock (s) {
                var now = System.DateTime.UtcNow;
                var expire = now.Subtract(expiration ?? TimeSpan.FromMinutes(30));
                if (s.TryGetValue(x, out var created) && created > expire) {
                    return false;
                }
                s[x] = now;
                return true;
            }
        }

        /// <summary>
        /// Returns the count of elements in the hashset while locking.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int LockAndCount<T>(this HashSet<T> s) {
            lock(s) {
                return s.Count;
            }
        }

        /// <summary>
        /// Returns the count of keys in the dictionary, optionally matching <paramref name="pred"/>, while locking.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int LockAndCount<T, V>(this Dictionary<T, V> s, Func<T, bool> pred = null) {
            lock(s) {
                return pred == null ? s.Count : s.Keys.Count(x => pred(x));
            }
        }

        /// <summary>
        /// Waits at least <paramref name="delay"/> milliseconds and, if the list is at least <paramref name="max"/> long, until one of its tasks completes.
        /// </summary>
        /// <param name="tasks"></param>
        /// <param name="max"></param>
        /// <param name="token"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        public static async Task WaitIfFull(this List<Task> tasks, int max, CancellationToken? token, int delay = 5000) {
            // Always waits the full delay unless the token cancels, in which case the returned
            // task is cancelled.
            var p = token.HasValue
                ? Task.Delay(delay, token.Value)
                : Task.Delay(delay);
            var q = tasks.Count < max
                ? Task.CompletedTask
                : Task.WhenAny(tasks);
            await Task.WhenAll(p, q);
        }

        /// <summary>
        /// Locks the list and returns its first item matching the predicate, or the default.
        /// </summary>
        public static T LockAndFirstOrDefault<T>(this List<T> s, Func<T, bool> pred) {
            lock (s) {
                return s.FirstOrDefault(pred);
            }
        }
    }
}
