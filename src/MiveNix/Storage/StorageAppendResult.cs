/*
 * Appends the unread part of an in-memory stream to a storage file as a queued storage job, and
 * can be written to and rebuilt from a binary record. The job carries its bytes with it, so only
 * the path and the trailing raw bytes make up the record.
 */
using System;
using System.IO;

namespace MiveNix.Storage
{
    public class StorageAppendResult : StorageResult
    {
        private MemoryStream _streamSave;

        public StorageAppendResult(String path, MemoryStream streamSave, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
            this._streamSave = streamSave;
        }


        /// <summary>
        /// Opens the file in Append mode and writes only the bytes from the stream's current
        /// Position to its end. Unlike the write-file job, it creates no parent directory and
        /// catches no exception, so a failure propagates out of ComputeResult.
        /// </summary>
        public override void ComputeResult()
        {
            var position = this._streamSave.Position;
            var length = this._streamSave.Length;

            using (var dest = this.Storage.OpenFile(this.Path, FileMode.Append))
            {
                dest.Write(this._streamSave.GetBuffer(), (int)position, (int)(length - position));
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            // Writes the stream from its Position to its end, with no length prefix, so
            // this must be the last field in the record.
            writer.Write(this._streamSave.GetBuffer(), (int)this._streamSave.Position, (int)(this._streamSave.Length - this._streamSave.Position));
        }

        /// <summary>
        /// Every byte left in the reader's underlying MemoryStream after the path is copied into a
        /// fresh stream rewound to 0. Because Serialize writes no length prefix, the record must
        /// end at the end of that stream.
        /// </summary>
        public static new StorageAppendResult Deserialize(BinaryReader reader)
        {
            string path = reader.ReadString();
            MemoryStream origin = reader.BaseStream as MemoryStream;
            MemoryStream clone = new MemoryStream();
            clone.Write(origin.GetBuffer(), (int)origin.Position, (int)(origin.Length - origin.Position));
            clone.Seek(0, SeekOrigin.Begin);

            return new StorageAppendResult(path, clone, null);
        }

        public MemoryStream Data { get { return this._streamSave; } }
    }
}
