/*
 * Reads and writes text files in the current user's domain-scoped isolated store. Each call opens
 * its own store handle through GetStorageFile and disposes it when done, so no store state is
 * shared between calls. Failures are logged through a lazily created Serilog logger and turned
 * into false or a no-op, except in LoadData, which logs and rethrows. Before writing, SaveData may
 * call IncreaseStoreSize to request a larger quota.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using Serilog;

namespace Pelberia.Data.IsolatedStorage
{
    public class IsolatedStorageManager
    {
        private static Serilog.ILogger _logger;
        protected static Serilog.ILogger Logger
        {
            // The logger is created on first access and then cached; its log events carry this
            // class as their source context.
            get { return _logger ?? (_logger = Log.ForContext(typeof(IsolatedStorageManager))); }
        }

        public static bool SaveData(string fileName, string data)
        {
            try
            {
                using (var file = GetStorageFile())
                {
                    // Free space is compared with the UTF-16 byte count of the data, which is two
                    // bytes per character. For example, 1,000 characters need more than 2,000 free
                    // bytes to skip the quota step.
                    if (file.AvailableFreeSpace <= Encoding.Unicode.GetByteCount(data))
                    {
                        // The requested quota is 1.5 times the space already used and does not
                        // depend on the data size: 4,000 bytes used asks for 6,000. If the request
                        // is refused or fails, the save ends early with false and nothing is
                        // written.
                        if (!IncreaseStoreSize(Convert.ToInt64(file.UsedSize * 1.5)))
                        {
                            return false;
                        }
                    }

                    // FileMode.Create truncates or replaces an existing file of the same name, so
                    // the new text never mixes with earlier content.
                    using (var fileStream = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.ReadWrite, file))
                    {
                        using (var writer = new StreamWriter(fileStream))
                        {
                            writer.Write(data);
                            writer.Flush();
                        }
                    }
                }

                return true;
            }
            catch (IsolatedStorageException e)
            {
                // Only isolated-storage errors are caught and turned into false; any other
                // exception reaches the caller.
                Logger.Error("Failed to write to IsolatedStorage - {@Exception} {File}", e, fileName);
            }

            return false;
        }

        public static string LoadData(string fileName)
        {
            try
            {
                using (var file = GetStorageFile())
                {
                    using (var fileStream = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, file))
                    {
                        using (var reader = new StreamReader(fileStream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure is logged and rethrown, including a missing file, which
                // FileMode.Open rejects.
                Logger.Error("Failed to read from IsolatedStorage - {@Exception} {File}", e, fileName);
                throw;
            }
        }

        public static bool IsEnabled()
        {
            try
            {
                // Any exception while querying availability is logged as a warning and reported as
                // disabled.
                return IsolatedStorageFile.IsEnabled;
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Failed to use IsolatedStorage");
            }

            return false;
        }

        public static bool Exists(string fileName)
        {
            try
            {
                using (var file = GetStorageFile())
                {
                    // Any failure, not only storage errors, makes the answer false.
                    return file.FileExists(fileName);
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Failed to use IsolatedStorage - {File}", fileName);
            }

            return false;
        }

        public static void Delete(string fileName)
        {
            try
            {
                using (var file = GetStorageFile())
                {
                    // A name that does not exist is skipped, so Delete does nothing for unknown
                    // files. Only IsolatedStorageException is caught.
                    if (file.FileExists(fileName))
                    {
                        file.DeleteFile(fileName);
                    }
                }
            }
            catch (IsolatedStorageException e)
            {
                Logger.Warning(e, "Failed to use IsolatedStorage - {File}", fileName);
            }
        }

        public static bool IncreaseStoreSize(long newSize)
        {
            try
            {
                using (var file = GetStorageFile())
                {
                    // The store's own answer is returned. Storage errors and ArgumentException are
                    // logged and become false, which SaveData treats as a reason to abort.
                    return file.IncreaseQuotaTo(newSize);
                }
            }
            catch (IsolatedStorageException e)
            {
                Logger.Warning(e, "Failed to increase IsolatedStorage quota to {Size}", newSize);
            }
            catch (ArgumentException e)
            {
                Logger.Warning(e, "Failed to increase IsolatedStorage quota to {Size}", newSize);
            }

            return false;
        }

        private static IsolatedStorageFile GetStorageFile()
        {
            // The store is scoped to the current user and the application domain's identity. Every
            // caller wraps the returned handle in using.
            return IsolatedStorageFile.GetUserStoreForDomain();
        }
    }
}
