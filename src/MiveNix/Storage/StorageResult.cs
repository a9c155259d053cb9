/*
 * Forms the base of every storage job: a path, the storage it runs against, an optional captured
 * error, and a binary record format. A static table maps each StorageResultType value to the
 * Deserialize of the matching subclass, so a reader that knows the type tag can rebuild any job
 * from its record.
 */
using System;
using System.IO;
using System.Collections.Generic;

using MiveNix.Util;

namespace MiveNix.Storage
{
    public abstract class StorageResult : AsyncResult<StorageResult>
    {
        /// <summary>
        /// The numeric value of each member indexes the deserializer table, so members must stay in
        /// the same order as the registrations in the static constructor.
        /// </summary>
        public enum StorageResultType
        {
            WriteFile,
            ReadFile,
            Append,
            Read,
            DeleteFile,
            QueryDirectory,
            QueryFiles,
            CreateDirectory
        }

        private static readonly List<Func<BinaryReader, StorageResult>> _deserializers;
        private readonly string _path;
        protected readonly string _backupPostFix = "Backup";

        static StorageResult()
        {
            // Registration order is the lookup key. For example, Read is the fourth member (value
            // 3), so its entry must be the fourth one added, StorageReadResult.Deserialize.
            var deserializers = new List<Func<BinaryReader, StorageResult>>();

            deserializers.Add(data => StorageWriteFileResult.Deserialize(data));
            deserializers.Add(data => StorageReadFileResult.Deserialize(data));
            deserializers.Add(data => StorageAppendResult.Deserialize(data));
            deserializers.Add(data => StorageReadResult.Deserialize(data));
            deserializers.Add(data => StorageDeleteFileResult.Deserialize(data));
            deserializers.Add(data => StorageQueryDirectoryResult.Deserialize(data));
            // QueryFiles: a directory query with an extension filter, written by the same result.
            deserializers.Add(data => StorageQueryDirectoryResult.Deserialize(data));
            deserializers.Add(data => StorageCreateDirectoryResult.Deserialize(data));

            _deserializers = deserializers;
        }

        protected StorageResult(string path, Action<StorageResult> resultCallback) : base(resultCallback)
        {
            this._path = path;
        }

        public String Path { get { return this._path; } }

        /// <summary>
        /// Each ComputeResult in these jobs calls through this storage, so it must be assigned
        /// before the job runs.
        /// </summary>
        public IUnifiedStorage Storage { get; internal set; }

        /// <summary>
        /// Among the jobs shown, only the write-file job sets this. It keeps its exception here
        /// instead of throwing.
        /// </summary>
        public Exception Error { get; internal set; }

        public virtual void Serialize(BinaryWriter writer)
        {
            // Every subclass calls this first, so each record begins with the path string that
            // every Deserialize reads first.
            writer.Write(this.Path);
        }

        public static StorageResult Deserialize(StorageResultType type, BinaryReader data)
        {
            // A type value outside the enum's range makes the List indexer throw
            // ArgumentOutOfRangeException.
            return _deserializers[(int)type](data);
        }

    }
}
