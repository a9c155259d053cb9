/*
 * Wraps the application's isolated-storage user store as the engine's unified storage. The
 * constructor opens the store, each file and directory method passes its call straight to it, and
 * Close disposes it. An instance serves one batch of work: after Close, every other member would
 * act on a disposed store.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using MiveNix.Storage;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// The app's isolated storage as the engine's unified storage
    /// </summary>
    public class AndroidUnifiedStorage : IUnifiedStorage
    {
        private readonly IsolatedStorageFile _store;

        /// <summary>
        /// Creates a new <see cref="AndroidUnifiedStorage"/> over the application's user store
        /// </summary>
        public AndroidUnifiedStorage()
        {
            // Opening the store happens here, so each new instance holds its own handle until
            // Close.
            _store = IsolatedStorageFile.GetUserStoreForApplication();
        }

        public void Close()
        {
            // Once disposed, this instance cannot be reused; further work needs a fresh instance.
            _store.Dispose();
        }

        public bool DirectoryExists(string path)
        {
            return _store.DirectoryExists(path);
        }

        public void CreateDirectory(string path)
        {
            _store.CreateDirectory(path);
        }

        public void DeleteDirectory(string path)
        {
            _store.DeleteDirectory(path);
        }

        public IEnumerable<string> GetDirectoryNames(string path)
        {
            return _store.GetDirectoryNames(path);
        }

        public bool FileExists(string path)
        {
            return _store.FileExists(path);
        }

        public Stream OpenFile(string path, FileMode mode)
        {
            // The mode is passed through unchanged, and the caller owns the returned stream and
            // must dispose it.
            return _store.OpenFile(path, mode);
        }

        public IEnumerable<string> GetFileNames(string path)
        {
            return _store.GetFileNames(path);
        }

        public void DeleteFile(string path)
        {
            _store.DeleteFile(path);
        }
    }
}
