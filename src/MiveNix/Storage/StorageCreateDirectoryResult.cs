/*
 * Creates a directory at the job's path when it does not already exist, so running the job twice
 * is harmless. The record holds only the path.
 */
using System;
using System.IO;

namespace MiveNix.Storage
{
    public class StorageCreateDirectoryResult : StorageResult
    {
        public StorageCreateDirectoryResult(string path, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
        }

        public override void ComputeResult()
        {
            if(!this.Storage.DirectoryExists(this.Path))
            {
                this.Storage.CreateDirectory(this.Path);
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
        }

        public static new StorageCreateDirectoryResult Deserialize(BinaryReader reader)
        {
            return new StorageCreateDirectoryResult(reader.ReadString(), null);
        }
    }
}
