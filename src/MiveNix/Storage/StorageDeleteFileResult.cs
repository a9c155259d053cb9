using System;
using System.IO;

namespace MiveNix.Storage
{
    /// <summary>
    /// Deletes whatever sits at the job's path, checking for a file first and then for a directory.
    /// A path that is neither is left alone without error. The inherited Serialize writes only the
    /// path, which is all Deserialize reads.
    /// </summary>
    public class StorageDeleteFileResult : StorageResult
    {
        public StorageDeleteFileResult(String path, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
        }

        public override void ComputeResult()
        {
            if (this.Storage.FileExists(this.Path))
            {
                this.Storage.DeleteFile(this.Path);
            }
            else if (this.Storage.DirectoryExists(this.Path))
            {
                this.Storage.DeleteDirectory(this.Path);
            }
        }

        public new static StorageDeleteFileResult Deserialize(BinaryReader reader)
        {
            return new StorageDeleteFileResult(reader.ReadString(), null);
        }
    }
}
