/*
 * Provides a write-only stream that collects bytes in memory and appends them to a storage path
 * through the game's IStorageManager. The buffer is handed over when a write brings it to
 * BufferSize, when Flush is called, and when the stream is disposed. Length and Position both
 * report the total bytes accepted so far, and reading, seeking and resizing all throw.
 */
using System;
using System.IO;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Storage {
    public class WriteStorageStream : Stream {
        MemoryStream _streamInternal;
        IStorageManager _manager;

        /// <summary>
        /// This is the total number of bytes accepted since construction, including bytes already
        /// appended to storage, so it is not the size of the current buffer.
        /// </summary>
        long _length;

        public WriteStorageStream(GameEngine game, string path, long bufferSize) {
            Path = path;
            BufferSize = bufferSize;

            _streamInternal = new MemoryStream ((int)bufferSize);

            // The storage manager is resolved once here; if neither of the game's service
            // containers has one, the constructor throws.
            _manager = ServiceCache<IStorageManager>.Get (game);

            if (_manager == null) {
                throw new ArgumentException ("game");
            }
        }

        public string Path { get; private set; }
        public long BufferSize { get; private set; }

        #region implemented abstract members of Stream

        public override bool CanRead {
            get {
                return false;
            }
        }

        public override bool CanSeek {
            get {
                return false;
            }
        }

        public override bool CanWrite {
            get {
                return true;
            }
        }

        public override long Length {
            get {
                return _length;
            }
        }

        public override long Position {
            get {
                return Length;
            }
            set {
                throw new NotSupportedException ();
            }
        }

        public override int Read (byte[] buffer, int offset, int count) {
            throw new InvalidOperationException ();
        }

        public override void Write(byte[] array, int offset, int count)
        {
            if (array == null)
            {
                throw new ArgumentNullException ("array");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException ("offset");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException ("count");
            }

            // Subtracting instead of adding keeps the bounds check free of int overflow. For
            // example, an array of length 10 with offset 8 and count 3 gives 2 < 3, so the call
            // throws.
            if (array.Length - offset < count)
            {
                throw new ArgumentException ("woopsie");
            }

            _streamInternal.Write (array, offset, count);
            _length += count;

            // The buffer is checked only after each write, so it can grow past BufferSize by one
            // write. With a BufferSize of 4096, writes of 3000 and then 2000 bytes flush all 5000
            // bytes at once.
            if (_streamInternal.Length >= BufferSize) {
                Flush ();
            }
        }

        public override void Flush () {
            // A position of 0 means nothing was written since the last flush, so an empty buffer
            // never reaches Append. After handing the filled stream over, a fresh buffer takes its
            // place.
            if (_streamInternal.Position != 0) {
                _manager.Append (Path, _streamInternal, true, null);
                _streamInternal = new MemoryStream ((int)BufferSize);
            }
        }

        protected override void Dispose (bool disposing) {
            // Buffered bytes are appended before the base class disposes. A second flush on an
            // empty buffer does nothing.
            Flush ();
            base.Dispose (disposing);
        }

        public override long Seek (long offset, SeekOrigin origin) {
            throw new NotSupportedException ();
        }

        public override void SetLength (long value) {
            throw new NotSupportedException ();
        }

        #endregion
    }
}
