namespace Connections
{
	/// <summary>
	/// Fixed names the file operations rely on.
	/// </summary>
	public static class StaticConfig
	{
		/// <summary>
		/// The folder that is shared from the phone; deleting a selection never removes it.
		/// </summary>
		public const string shareFolder = "ShareFolder";
	}

	/// <summary>
	/// Limits for listing the phone's folders.
	/// </summary>
	public static class FileSystemService
	{
		/// <summary>
		/// A folder with fewer files than this is listed with each file's size and date.
		/// </summary>
		public const int NumAllDetails = 100;
	}
}
