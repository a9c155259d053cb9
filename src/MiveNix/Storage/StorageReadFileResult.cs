/*
 * Loads a whole file into memory as a queued storage job, and ships the bytes in a binary record
 * prefixed by their length. A missing file leaves Data null. An empty file serializes with length
 * 0, so it also comes back from Deserialize with Data null.
 */
using System;
using System.IO;

namespace MiveNix.Storage
{
    public class StorageReadFileResult : StorageResult
    {
        private MemoryStream _data;

        public StorageReadFileResult(String path, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
        }

        public override void ComputeResult()
        {
            if (this.Storage.FileExists(this.Path))
            {
                // The whole file is read into one array sized to its length, and is then copied
                // into a MemoryStream rewound to 0 so readers start at the first byte.
                using (var istream = this.Storage.OpenFile(this.Path, FileMode.Open))
                {
                    var data = new Byte[istream.Length];
                    istream.Read(data, 0, (int)istream.Length);
                    // A stream created with a capacity exposes its buffer, which Serialize needs
                    // for GetBuffer.
                    this._data = new MemoryStream(data.Length);
                    this._data.Write(data, 0, data.Length);
                    this._data.Seek(0, System.IO.SeekOrigin.Begin);
                    istream.Close();
                }
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            if (this._data != null)
            {
                writer.Write((int)this._data.Length);
                writer.Write(this._data.GetBuffer(), 0, (int)this._data.Length);
            }
            else
            {
                writer.Write(0);
            }
        }

        public new static StorageReadFileResult Deserialize(BinaryReader reader)
        {
            var ret = new StorageReadFileResult(reader.ReadString(), null);
            var dataLength = reader.ReadInt32();
            if (dataLength > 0)
            {
                var data = reader.ReadBytes(dataLength);
                // The fifth argument makes the buffer publicly visible, so GetBuffer works on a
                // deserialized result as well.
                ret._data = new MemoryStream(data, 0, data.Length, true, true);
            }
            return ret;
        }

        public MemoryStream Data { get { return this._data; } }
    }
}
