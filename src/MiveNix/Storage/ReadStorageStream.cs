using System;
using System.IO;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Storage
{
    /// <summary>
    /// Forward-only read stream fed by a ring buffer; chunks are requested one at a time through
    /// the storage manager, and Read returns only bytes already buffered.
    /// </summary>
    public class ReadStorageStream : Stream
    {
        #region Members

        // Has a read been issued and is being processed asynchronously?
        private bool _isFillRequestPending;
        // The buffer to store the stream contents.
        private byte[] _buffer;
        // The head and tail of the buffer read/write operations.
        // Head is for the next FillBuffer request, tail is used in Read operations.
        private long _bufferHead;
        private long _bufferTail;
        // The manager to issue requests to.
        private IStorageManager _manager;
        // Backing variables for the length, position, and synchronous properties
        private long _length;
        private long _position;
        private bool _isSynchronous;

        #endregion

        #region Constructors/Destructors

        public ReadStorageStream(GameEngine game, String path, long bufferSize, bool isSynchronous)
        {
            this.Path = path;
            // The buffer is at least 16 KB and chunks are 4 KB, so a refill starts only when more
            // than a chunk of space is free.
            this.BufferSize = Math.Max(16384L, bufferSize);
            this.BufferChunkSize = 4096L;
            this._buffer = new byte[this.BufferSize];
            this._isSynchronous = isSynchronous;

            // grab the manager
            this._manager = ServiceCache<IStorageManager>.Get(game);

            if (this._manager == null)
            {
                throw new ArgumentException("game");
            }

            // Issue the request for the length of the stream.
            this._manager.ReadFile(this.Path, r =>
            {
                // Length comes from reading the whole file once; until that callback runs Length
                // is 0 and Readable is false. A missing file leaves Data null, so this throws.
                var result = (r as StorageReadFileResult);
                this._length = result.Data.Length;
                this.Readable = true;

                this.FillBuffer();
            });
        }

        #endregion

        #region Properties

        public bool Readable { get; private set; }

        public long BufferChunkSize { get; set; }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return this._length; }
        }

        public override long Position
        {
            get { return this._position; }

            set { throw new NotSupportedException(); }
        }

        public long BufferPosition { get; private set; }

        // Compute how many bytes we can read before we've exhausted the stream,
        // or hit the end of the buffer.
        public long BufferedLength { get { return this.BufferPosition - this.Position; } }

        /// <summary>
        /// True once every byte of the file has been either consumed or buffered.
        /// </summary>
        public bool IsFinishedBuffering { get { return this.Length == this.Position + BufferedLength; } }

        #endregion

        #region Methods

        public override int Read(byte[] array, int offset, int count)
        {
            // Sanity-check the inputs.
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            if (array.Length - offset < count)
            {
                throw new ArgumentException("woopsie");
            }

            // Reads never block or return short: asking for more than is buffered throws, so
            // callers check BufferedLength first.
            if (count > this.BufferedLength)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // See how many bytes we can read up to the end of the buffer.
            long shift = this._buffer.Length - this._bufferTail;

            if (shift >= count)
            {
                // We can read everything required from the current read pointer.
                Buffer.BlockCopy(this._buffer, (int)this._bufferTail, array, offset, count);
                this._bufferTail = (this._bufferTail + count) % this._buffer.Length;
            }
            else
            {
                // Copy everything up to the end of the buffer
                Buffer.BlockCopy(this._buffer, (int)this._bufferTail, array, offset, (int)shift);

                // Shift the remainder from the start of the buffer
                this._bufferTail = count - shift;
                Buffer.BlockCopy(this._buffer, 0, array, offset + (int)shift, (int)this._bufferTail);
            }


            this._position += count;
            // Consuming bytes frees space, so this may start the next chunk request.
            this.FillBuffer();
            return count;
        }

        public override void Write(byte[] array, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
        }


        protected override void Dispose(bool disposing)
        {
            this.Flush();
            base.Dispose(disposing);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new InvalidOperationException();
        }

        public override void SetLength(long value)
        {
            throw new InvalidOperationException();
        }

        public string Path { get; private set; }
        public long BufferSize { get; private set; }

        private void FillBuffer()
        {
            // Issues at most one request at a time, only while more than a chunk of space is free
            // and the file is not fully buffered.
            if (!this._isFillRequestPending && this.BufferedLength < this.BufferSize - this.BufferChunkSize && !IsFinishedBuffering)
            {
                Action<StorageResult> read =
                (r =>
                {
                    var result = (r as StorageReadResult);

                    var length = result.Data.Length;

                    // Advances by the bytes actually returned, so a short read at the end of the
                    // file keeps the offset correct.
                    this.BufferPosition += length;

                    var shift = this._buffer.Length - this._bufferHead;

                    // if the length fits in the buffer, copy it all there and
                    // shift the bufferHead accordingly
                    if (shift >= length)
                    {
                        Buffer.BlockCopy(result.Data.GetBuffer(), 0, this._buffer, (int)this._bufferHead, (int)length);
                        this._bufferHead = (this._bufferHead + length) % this._buffer.Length;
                    }
                    else
                    {
                        // Copy how much we can at the end of the buffer, then copy
                        // the remainder to the start of the buffer.
                        Buffer.BlockCopy(result.Data.GetBuffer(), 0, this._buffer, (int)this._bufferHead, (int)shift);
                        this._bufferHead = result.Data.Length - shift;
                        Buffer.BlockCopy(result.Data.GetBuffer(), (int)shift, this._buffer, 0, (int)this._bufferHead);
                    }

                    this._isFillRequestPending = false;

                    // Chains the next chunk until the buffer is nearly full or the file is fully
                    // buffered.
                    this.FillBuffer();
                });

                // issue the read request for more data
                this._isFillRequestPending = true;

                if (this._isSynchronous)
                {
                    var result = this._manager.ReadSynchronous(this.Path, this.BufferPosition, this.BufferChunkSize);
                    read(result);
                }
                else
                {
                    this._manager.Read(this.Path, this.BufferPosition, this.BufferChunkSize, read);
                }
            }
        }

        #endregion
    }
}
