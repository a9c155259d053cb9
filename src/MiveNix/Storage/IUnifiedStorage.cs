using System.Collections.Generic;
using System.IO;

namespace MiveNix.Storage {
	/// <summary>
	/// Interface for a unified storage API, that hooks into a single point and relies on the platform provider
	/// to store our application data.
	/// </summary>
	public interface IUnifiedStorage {
		#region Methods

		/// <summary>
		/// Releases the platform store; other calls are made before Close.
		/// </summary>
		void Close();

		bool DirectoryExists(string path);
		void CreateDirectory(string path);
		void DeleteDirectory(string path);
		IEnumerable<string> GetDirectoryNames(string path);

		bool FileExists(string path);
		/// <summary>
		/// The caller owns the returned stream and must dispose it.
		/// </summary>
		Stream OpenFile(string path, FileMode mode);
		IEnumerable<string> GetFileNames(string path);
		void DeleteFile(string path);

		#endregion
	}
}
