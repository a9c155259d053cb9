/*
 * Lists a directory's files, optionally only those with one extension, as a queued storage job,
 * and carries the listing through a binary record. ComputeResult fills two lists on the worker,
 * and Files and Folders hand out array copies. Serialize and Deserialize must keep the same field
 * order: path, filter, the file count with its names, then the folder count with its names.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MiveNix.Storage
{
    public class StorageQueryDirectoryResult : StorageResult
    {
        private List<String> _resultFiles;
        private List<String> _resultFolders;

        public StorageQueryDirectoryResult(string rootPath, string extensionFilter, Action<StorageResult> onProcessed)
            : base(rootPath, onProcessed)
        {
            this.ExtensionFilter = extensionFilter;
            this._resultFiles = new List<string>();
            this._resultFolders = new List<string>();
        }

        public override void ComputeResult()
        {
            // A missing directory is not an error; both lists simply stay empty.
            if (this.Storage.DirectoryExists(this.Path))
            {
                foreach (var file in this.Storage.GetFileNames(this.Path))
                {
                    // GetExtension keeps the leading dot and the comparison is exact and
                    // case-sensitive. For example, "save1.dat" with filter ".dat" matches, but
                    // filter "dat" or ".DAT" does not.
                    if ((this.ExtensionFilter == null) || (System.IO.Path.GetExtension(file) == this.ExtensionFilter))
                    {
                        // Each entry is rebuilt as the queried path plus the bare name, whatever
                        // form GetFileNames returns. With Path "saves" and file "x/save1.dat", the
                        // entry is "saves/save1.dat" on a forward-slash platform.
                        this._resultFiles.Add(System.IO.Path.Combine(this.Path, System.IO.Path.GetFileName(file)));
                    }
                }

                // Subfolders are listed only for unfiltered queries; a filtered query returns
                // files alone.
                if(this.ExtensionFilter == null)
                {
                    foreach (var folder in this.Storage.GetDirectoryNames(this.Path))
                    {
                        this._resultFolders.Add(System.IO.Path.Combine(this.Path, System.IO.Path.GetFileName(folder)));
                    }
                }
            }
        }

        /// <summary>
        /// ToArray returns a new copy on each access, so callers cannot change the job's lists.
        /// </summary>
        public string[] Files { get { return this._resultFiles.ToArray(); } }
        public string[] Folders { get { return this._resultFolders.ToArray(); } }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            // BinaryWriter.Write(string) throws on null, so a job created without a filter writes
            // an empty filter instead, which Deserialize reads back as no filter.
            writer.Write(this.ExtensionFilter ?? string.Empty);
            writer.Write(this._resultFiles.Count);
            foreach (string file in this._resultFiles)
            {
                writer.Write(file);
            }
            writer.Write(this._resultFolders.Count);
            foreach (string folder in this._resultFolders)
            {
                writer.Write(folder);
            }
        }

        public new static StorageQueryDirectoryResult Deserialize(BinaryReader reader)
        {
            // C# evaluates arguments left to right, so the path is read before the filter,
            // matching the order in which Serialize wrote them.
            var ret = new StorageQueryDirectoryResult(reader.ReadString(), reader.ReadString(), null);
            // This reverses Serialize's empty-string substitution for a missing filter.
            if (ret.ExtensionFilter.Length == 0)
            {
                ret.ExtensionFilter = null;
            }

            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                var file = reader.ReadString();
                ret._resultFiles.Add(file);
            }

            int subfolderCount = reader.ReadInt32();
            for(int i = 0; i < subfolderCount; ++i)
            {
                var subfolder = reader.ReadString();
                ret._resultFolders.Add(subfolder);
            }

            return ret;
        }

        public string ExtensionFilter { get; private set; }
    }
}
