using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Microsoft.Live;

namespace ShareFolder.Cache
{
	/// <summary>
	/// The user's OneDrive: where uploads go and the signed-in session they use.
	/// </summary>
	public sealed class CloudContext
	{
		public CloudContext()
		{
			Client = new CloudClient(this);
		}

		public Uri BaseUri { get; set; }

		public LiveConnectSession Session { get; set; }

		public CloudClient Client { get; private set; }
	}

	public sealed class CloudClient
	{
		private readonly CloudContext context;

		internal CloudClient(CloudContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// Uploads the bitmap as a JPEG into the context's folder, replacing a file of that name.
		/// </summary>
		public async Task StreamUploadAsync(string fileName, WriteableBitmap bitmap)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
				stream.Seek(0, SeekOrigin.Begin);
				await new LiveConnectClient(context.Session).UploadAsync(context.BaseUri.ToString(), fileName, stream, OverwriteOption.Overwrite, CancellationToken.None, null);
			}
		}
	}
}
