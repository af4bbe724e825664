/*
 * Wraps System.IO calls behind IFileService so callers work with local disk paths through one
 * interface. Most members pass straight to File, Directory or Path. The few with logic are Read's
 * choice of open mode, Delete's file-then-directory check, the ancestor walk in DirectoryExists
 * and the empty-directory test. GetFile returns a nested IFile whose Length and Exists query the
 * disk on each access.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    public class DiskFileService : IFileService
    {
        public IFile GetFile(string path)
        {
            return MakeFile(path);
        }

        /// <summary>
        /// With shared set, other readers may keep the file open; otherwise File.OpenRead is used
        /// and its own sharing rules apply. A file stream always seeks; without blocking it is
        /// opened for asynchronous reads.
        /// </summary>
        public Stream Read(string path, bool shared = true, bool seekable = false, bool blocking = true)
        {
            if (!blocking)
            {
                // Non-blocking takes priority over shared: this stream allows other readers and
                // uses a 4096-byte buffer whatever shared is.
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous);
            }
            if (shared)
            {
                return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            return File.OpenRead(path);
        }

        public Stream Write(string path, bool create = false)
        {
            if (create)
            {
                // FileMode.Create truncates an existing file to zero length. File.OpenWrite below
                // keeps existing bytes and writes over them from the start, so a shorter write
                // leaves old bytes at the end.
                return File.Open(path, FileMode.Create);
            }
            return File.OpenWrite(path);
        }
        public string GetFileName(string path, bool ext = true)
        {
            return ext ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
        }

        public string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public void Delete(string path)
        {
            // Files are tried first and the method returns, so at most one of the two deletes
            // runs, and a path that is neither is ignored. Directory.Delete without recursion
            // throws when the directory still has entries.
            if (File.Exists(path))
            {
                File.Delete(path);
                return;
            }

            if (Directory.Exists(path))
            {
                Directory.Delete(path);
            }
        }

        public void Move(string source, string target)
        {
            File.Move(source, target);
        }

        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool DirectoryExists(string path, int parent = 0)
        {
            if (parent == 0)
            {
                return Directory.Exists(path);
            }
            var dir = new DirectoryInfo(path);
            // Checks the path and then each ancestor in turn. For /a/b/c with parent 2 it tests c,
            // then b, and returns whether a exists. It stops early with false as soon as one level
            // is missing.
            while (parent-- > 0 && dir.Exists)
            {
                dir = dir.Parent;
            }
            return dir.Exists;
        }

        public bool DirectoryEmpty(string path)
        {
            // Any stops at the first entry, so a large directory is not enumerated in full.
            if (Directory.EnumerateDirectories(path).Any(_ => true))
            {
                return false;
            }

            var files = Directory.EnumerateFiles(path);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                // On macOS, Finder's .DS_Store files do not count, so a folder holding only one is
                // still treated as empty.
                files = files.Where(f => !f.EndsWith(".DS_Store"));
            }

            return !files.Any(_ => true);
        }

        private IFile MakeFile(string path)
        {
            return new LocalFile { FileInfo = new FileInfo(path) };
        }
        private class LocalFile : IFile
        {
            public FileInfo FileInfo { get; set; }
            public string Name => FileInfo.Name;

            public string FullName => FileInfo.FullName;

            /// <summary>
            /// A fresh FileInfo avoids the cached size of the stored one, so a file still being
            /// written reports its current length.
            /// </summary>
            public long Length => new FileInfo(FullName).Length;

            public bool Exists => File.Exists(FullName);
        }
    }
}
