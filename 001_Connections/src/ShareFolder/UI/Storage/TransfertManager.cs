using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ShareFolder.UI.Storage
{
	/// <summary>
	/// The keys of the user's settings.
	/// </summary>
	public static class SettingsConstants
	{
		public const string USERSETTINGSESSION = "UserSettingSession";
		public const string SkyStatus = "SkyStatus";
		public const string SkyURI = "SkyURI";
	}

	/// <summary>
	/// One file to write.
	/// </summary>
	public sealed class UploadTransfert
	{
		public string DestinationFile { get; set; }
	}

	/// <summary>
	/// Writes pictures to files.
	/// </summary>
	public static class TransfertManager
	{
		/// <summary>
		/// Saves the bitmap as a JPEG at the transfer's destination.
		/// </summary>
		public static Task<bool> Copy(UploadTransfert transfert, WriteableBitmap bitmap)
		{
			using (FileStream stream = File.Create(transfert.DestinationFile))
			{
				bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
			}
			return Task.FromResult(true);
		}
	}
}
