using System;
using System.IO;
using System.Xml.Linq;

namespace MiveNix.Storage {
	/// <summary>
	/// Asynchronous storage. Each call returns a long and reports its outcome through the callback.
	/// </summary>
	public interface IStorageManager {
		/// <summary>
		/// Blocks until queued storage work has been written out.
		/// </summary>
		void WaitForFlush();

		/// <summary>
		/// shouldRewind states whether the stream should be rewound before it is written.
		/// </summary>
		long WriteFile(string path, MemoryStream streamSave, bool shouldRewind, Action<StorageResult> resultCallback);
		long ReadFile(string path, Action<StorageResult> resultCallback);

		long WriteDocument(string path, bool obfuscate, XDocument docSave, Action<StorageResult> resultCallback);
		long ReadDocument(string path, bool obfuscate, Action<StorageResult> resultCallback);

		long Append(string path, MemoryStream streamSave, bool shouldRewind, Action<StorageResult> resultCallback);
		long Read(string path, long offset, long length, Action<StorageResult> resultCallback);
		/// <summary>
		/// Blocking counterpart of Read that returns its result directly.
		/// </summary>
		StorageReadResult ReadSynchronous(string path, long offset, long length);

		long DeleteFile(string path, Action<StorageResult> resultCallback);
		long QueryDirectory(string path, string extensionFilter, Action<StorageResult> resultCallback);
		long CreateDirectory(string path, Action<StorageResult> resultCallback);
	}
}
