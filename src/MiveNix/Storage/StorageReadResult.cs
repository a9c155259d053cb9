/*
 * Reads a byte range from a file as a queued storage job. The range is given by Offset and Length,
 * the bytes land in Data, and a binary record carries path, offset, length, a data length and the
 * bytes. ReadStorageStream issues these jobs to fill its ring buffer chunk by chunk.
 */
using System;
using System.IO;

namespace MiveNix.Storage
{
    public class StorageReadResult : StorageResult
    {
        public StorageReadResult(string path, long offset, long length, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
            this.Offset = offset;
            this.Length = length;
            // Data is created up front with a capacity of Length, so it is never null. The cast
            // limits a single range to the int range.
            this.Data = new MemoryStream((int)this.Length);
        }

        public override void ComputeResult()
        {
            using (var istream = this.Storage.OpenFile(this.Path, FileMode.Open))
            {
                istream.Seek(this.Offset, SeekOrigin.Begin);
                var data = new Byte[this.Length];
                // A single Read can return fewer bytes than asked, notably near the end of the
                // file, and only that count is kept. For example, a 10000-byte file read at Offset
                // 8192 with Length 4096 yields 1808 bytes in Data.
                var read = istream.Read(data, 0, data.Length);
                this.Data.Write(data, 0, read);
                this.Data.Seek(0, SeekOrigin.Begin); 
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(this.Offset);
            writer.Write(this.Length);
            if(this.Data != null)
            {
                writer.Write((int)this.Data.Length);
                writer.Write(this.Data.GetBuffer(), 0, (int)this.Data.Length);
            }
            else
            {
                writer.Write(0);
            }
        }

        public new static StorageReadResult Deserialize(BinaryReader reader)
        {
            // Arguments are evaluated left to right, so this reads path, offset and length in the
            // order Serialize wrote them.
            StorageReadResult ret = new StorageReadResult(reader.ReadString(), reader.ReadInt64(), reader.ReadInt64(), null);
            var dataLength = reader.ReadInt32();
            if(dataLength > 0)
            {
                ret.Data = new MemoryStream(dataLength);
                ret.Data.Write(reader.ReadBytes(dataLength), 0, dataLength);
            }

            return ret;
        }

        public MemoryStream Data { get; private set; }
        public long Offset { get; private set; }
        public long Length { get; private set; }
    }
}
