using System.Net;
using System.Threading.Tasks;

namespace ShareFolder.UI.Home
{
	/// <summary>
	/// How the phone shares its folder: who may log in, what they may do, and the size limit.
	/// </summary>
	public sealed class ShareInformation
	{
		/// <summary>
		/// The share in effect, once one has been applied.
		/// </summary>
		public static ShareInformation Current { get; private set; }

		public bool? ClearDir { get; set; }

		public bool? ConfigReadOnly { get; set; }

		public bool? ConfigShowPhotoOnPhone { get; set; }

		public NetworkCredential Cred { get; set; }

		/// <summary>
		/// The largest file shared, in kilobytes.
		/// </summary>
		public int FileSizeLimit { get; set; }

		public string IP { get; set; }

		public bool? SetInternetState { get; set; }

		public Task ApplyShareAsync()
		{
			Current = this;
			return Task.CompletedTask;
		}
	}
}
