namespace Connections
{
	/// <summary>
	/// The answer to "overwrite the file that exists?" while copying.
	/// </summary>
	public enum ErrorLevel
	{
		Yes,
		YesToAll,
		No,
		NoToAll,
		Debug
	}

	/// <summary>
	/// What the clipboard holds entries for.
	/// </summary>
	public enum ScanResult
	{
		None,
		Copy
	}

	/// <summary>
	/// The kind of entry a provider view acts on.
	/// </summary>
	public enum FileType
	{
		File,
		Folder
	}

	/// <summary>
	/// How a provider orders its files, in the order of the page's sort list.
	/// </summary>
	public enum SortType
	{
		ByNameAsc,
		ByNameDesc,
		ByDateAsc,
		ByDateDesc,
		ByExtAsc,
		ByExtDesc
	}

	/// <summary>
	/// The long operation the transfers are busy with, which a cancel stops.
	/// </summary>
	public enum LoadStatus
	{
		CopyingFiles,
		DeletingFiles,
		SavingFiles,
		OpenningFile
	}
}
