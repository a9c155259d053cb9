/*
 * Replaces a storage file with the unread part of an in-memory stream as a queued storage job,
 * creating the parent directory when needed. Failures are stored in Error rather than thrown. The
 * record is the path followed by the raw bytes with no length prefix, so it must be the last thing
 * in its stream.
 */
using System;
using System.IO;

namespace MiveNix.Storage
{
    public class StorageWriteFileResult : StorageResult
    {
        private MemoryStream _streamSave;

        public StorageWriteFileResult(String path, MemoryStream streamSave, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
            this._streamSave = streamSave;
        }


        public override void ComputeResult()
        {
            try
            {
                var position = this._streamSave.Position;
                var length = this._streamSave.Length;

                // For "saves/slot1.dat" the directory is "saves" and is created when missing. For
                // a bare "slot1.dat" it is empty, and the directory step is skipped.
                string directory = System.IO.Path.GetDirectoryName(this.Path);

                if (!string.IsNullOrEmpty(directory) && !this.Storage.DirectoryExists(directory))
                {
                    this.Storage.CreateDirectory(directory);
                }

                // FileMode.Create truncates an existing file, so the result is exactly the bytes
                // from Position to the end of the stream.
                using (var dest = this.Storage.OpenFile(this.Path, FileMode.Create))
                {
                    dest.Write(this._streamSave.GetBuffer(), (int)position, (int)(length - position));
                }
            }
            catch (System.Exception exception)
            {
                this.Error = exception;
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(this._streamSave.GetBuffer(), (int)this._streamSave.Position, (int)(this._streamSave.Length - this._streamSave.Position));
        }

        public new static StorageWriteFileResult Deserialize(BinaryReader reader)
        {
            // The reader's own stream is kept as the data. It sits just after the path, so
            // ComputeResult and Serialize treat every remaining byte as file contents.
            return new StorageWriteFileResult(reader.ReadString(), reader.BaseStream as MemoryStream, null);
        }

        public MemoryStream Data { get { return this._streamSave; } }
    }
}
