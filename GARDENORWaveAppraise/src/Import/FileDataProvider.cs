using System.IO;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Supplies an import script with the contents of a file.
	/// </summary>
	public class FileDataProvider : IImportScriptDataProvider
	{
		public FileDataProvider(string fullPathName)
		{
			URI = fullPathName;
		}

		/// <summary>
		/// The full path name of the file.
		/// </summary>
		public string URI { get; private set; }

		/// <summary>
		/// Each call reads the file anew into a stream at position 0, so scripts may read it several times and the file is
		/// never held open.
		/// </summary>
		public Stream GetDataToParse()
		{
			return new MemoryStream(File.ReadAllBytes(URI));
		}
	}
}
