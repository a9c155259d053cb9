/*
 * Queues file and directory requests against platform storage and runs them through an
 * AsyncResultManager. Each public request method builds a StorageResult subclass that carries its
 * arguments and callback, enqueues it, and returns its ID without waiting. The nested
 * IsolatedStorageResultManager fetches the platform's unified storage in BeginProcessPending and
 * attaches itself to each operation as its Storage before the operation runs. It releases the
 * storage in EndProcessPending. Update forwards each frame to the result manager, and
 * ReadSynchronous runs a single read on the spot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Storage
{
    public class StorageManager : GameEngineComponent, IStorageManager
    {
        /// <summary>
        /// Implements IUnifiedStorage by forwarding each call to the storage taken from
        /// PlatformServices; while no storage is held, existence checks return false, listing and
        /// open calls return null, and create and delete calls are skipped.
        /// </summary>
        public class IsolatedStorageResultManager : AsyncResultManager<StorageResult>, IUnifiedStorage
        {
            public IsolatedStorageResultManager( PlatformServices platformServices ) : base(platformServices)
            {
                _platformServices = platformServices;
            }

            public bool DirectoryExists( string path )
            {
                return IsoStorage != null && IsoStorage.DirectoryExists( path );
            }

            public void CreateDirectory( string path )
            {
                if ( IsoStorage != null )
                    IsoStorage.CreateDirectory( path );
            }

            public void DeleteDirectory( string path )
            {
                if ( IsoStorage != null )
                    IsoStorage.DeleteDirectory( path );
            }

            public IEnumerable<string> GetDirectoryNames( string path )
            {
                if(IsoStorage != null)
                    return IsoStorage.GetDirectoryNames( path );
                return null;
            }

            public bool FileExists( string path )
            {
                return IsoStorage != null && IsoStorage.FileExists( path );
            }

            public Stream OpenFile( string path, FileMode mode )
            {
                if(IsoStorage != null)
                    return IsoStorage.OpenFile( path, mode );
                return null;
            }

            public IEnumerable<string> GetFileNames( string path )
            {
                if(IsoStorage != null)
                    return IsoStorage.GetFileNames( path );
                return null;
            }

            public void DeleteFile( string path )
            {
                if ( IsoStorage != null )
                    IsoStorage.DeleteFile( path );
            }

            /// <summary>
            /// Filled in by BeginProcessPending and cleared by Close, so it holds a value only
            /// between those two calls.
            /// </summary>
            private IUnifiedStorage IsoStorage { get; set; }

            private PlatformServices _platformServices { get; set; }

            // Affinity over the isolated storage
            protected override int ThreadAffinity
            {
                get { return 5; }
            }

            /// <summary>
            /// After this, calls through this object fall back to their no-storage behaviour until
            /// BeginProcessPending fetches the storage again.
            /// </summary>
            public void Close()
            {
                IsoStorage.Close();
                IsoStorage = null;
            }

            protected override bool BeginProcessPending()
            {
                // The storage is fetched again on each call rather than kept; the return value
                // tells callers whether any storage is available.
                if (_platformServices != null && _platformServices.UnifiedStorage != null)
                {
                    IsoStorage = _platformServices.UnifiedStorage;
                }
                return (IsoStorage != null);
            }

            protected override void EndProcessPending()
            {
                if (IsoStorage != null)
                    Close();
            }

            // Convenience access when calling Write Synchronous for actions on the body of existing results.
            internal override void ProcessSynchronousOperation(StorageResult op)
            {
                // Loads the storage first; if none is available the operation is not processed at
                // all, and a caller such as ReadSynchronous gets the result object back untouched.
                if (BeginProcessPending())
                    base.ProcessSynchronousOperation(op);
            }

            protected override void PreProcessOperation(StorageResult op)
            {
                // Each operation reaches storage through this object, so its file access goes
                // through the null-checked methods above.
                op.Storage = this;
            }
        }

        AsyncResultManager<StorageResult> _storageResultManager;

        public StorageManager( string storageContainerName, GameEngine game )
            : base( game )
        {
            // The result manager is built from the game's cached PlatformServices; registering
            // under IStorageManager lets other components find this instance through the game
            // services.
            _storageResultManager = new IsolatedStorageResultManager(ServiceCache<PlatformServices>.Get(game));
            game.Services.AddService( typeof( IStorageManager ), this );
        }

        /// <summary>
        /// Forces the storage manager to flush its pending operations.
        /// This should only be used for situations where relaunching the app and showing that you successfully 
        /// wrote something is required, such as "purchase now"=> continue app.
        /// 
        /// Use this method sparingly, as it takes a big bite out of the framerate.
        /// </summary>
        public void WaitForFlush()
        {
            _storageResultManager.WaitForFlush();
        }

        public long WriteFile( string path, MemoryStream streamSave, bool shouldRewind, Action<StorageResult> resultCallback )
        {
            // Rewinding helps when the caller has just written into the stream and its position
            // sits at the end.
            if(shouldRewind)
                streamSave.Seek( 0, SeekOrigin.Begin );

            StorageResult storageResult = new StorageWriteFileResult( path, streamSave, resultCallback );
            _storageResultManager.AddPendingOperation( storageResult );
            // The ID identifies the queued request; the write itself has only been enqueued at
            // this point.
            return storageResult.ID;
        }

        public long ReadDocument( string path, bool obfuscated, Action<StorageResult> resultCallback )
        {
            // Document reads and writes set WithBackup, unlike the plain file operations in this
            // class.
            StorageResult storageResult = new StorageReadDocumentResult( path, obfuscated, resultCallback )
            {
                WithBackup = true
            };
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        public long WriteDocument( string path, bool obfuscated, XDocument docSave, Action<StorageResult> resultCallback )
        {
            StorageResult storageResult = new StorageWriteDocumentResult( path, obfuscated, docSave, resultCallback )
            {
                WithBackup = true
            };
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        /// <summary>
        /// Enqueue a StorageReadFileResult 
        /// </summary>
        public long ReadFile( string path, Action<StorageResult> resultCallback )
        {
            StorageResult storageResult = new StorageReadFileResult( path, resultCallback );
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        public long DeleteFile( string path, Action<StorageResult> resultCallback )
        {
            StorageResult storageResult = new StorageDeleteFileResult( path, resultCallback );
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        public long QueryDirectory( string path, string extensionFilter, Action<StorageResult> resultCallback )
        {
            StorageResult storageResult = new StorageQueryDirectoryResult( path, extensionFilter, resultCallback );
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        /// <summary>
        /// shouldRewind works the same as in WriteFile.
        /// </summary>
        public long Append( string path, MemoryStream streamSave, bool shouldRewind, Action<StorageResult> resultCallback )
        {
            if(shouldRewind)
                streamSave.Seek(0, SeekOrigin.Begin);

            StorageResult storageResult = new StorageAppendResult( path, streamSave, resultCallback );
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        public long Read( string path, long offset, long length, Action<StorageResult> resultCallback )
        {
            StorageResult storageResult = new StorageReadResult( path, offset, length, resultCallback );
            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        public long CreateDirectory( string path, Action<StorageResult> resultCallback )
        {
            StorageResult storageResult = new StorageCreateDirectoryResult( path, resultCallback );

            _storageResultManager.AddPendingOperation( storageResult );
            return storageResult.ID;
        }

        public StorageReadResult ReadSynchronous( string path, long offset, long length )
        {
            // No callback is passed, because the caller reads the outcome from the returned object
            // once the call comes back.
            StorageReadResult storageResult = new StorageReadResult( path, offset, length, null );
            _storageResultManager.ProcessSynchronousOperation( storageResult );
            return storageResult;
        }

        public override void Update( GameEngineTime gameTime )
        {
            _storageResultManager.Update();
            base.Update( gameTime );
        }

        protected override void Dispose( bool disposing )
        {
            // Disposes the result manager whatever the disposing flag says.
            _storageResultManager.Dispose();
        }
    }
}
