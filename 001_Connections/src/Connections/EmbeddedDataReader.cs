/*
 * Loads one manifest resource, runs it through ResourceDecoder.DecodeStream and keeps the result
 * in a static byte array that all readers share. The numeric readers use BitConverter on that
 * array at a caller-given offset. CopyPrefixedBytes first reads a variable-length byte count and
 * then copies that many bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Connections
{
	internal sealed class EmbeddedDataReader
	{
		static EmbeddedDataReader()
		{
			// A static constructor runs at most once, so the resource is decoded once, before any
			// reader is first used.
			if (embeddedData == null)
			{
				string text = "U2hhcmVGb2xkZXIl";
				byte[] array = Convert.FromBase64String(text);
				text = Encoding.UTF8.GetString(array, 0, array.Length);
				// The resource name comes from the Base64 constant above, decoded to UTF-8 text.
				System.IO.Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				embeddedData = ResourceDecoder.DecodeStream(97L, manifestResourceStream);
			}
		}

		public EmbeddedDataReader()
		{
		}

		internal static int ReadInt32(int offset)
		{
			return BitConverter.ToInt32(embeddedData, offset);
		}

		internal static long ReadInt64(int offset)
		{
			return BitConverter.ToInt64(embeddedData, offset);
		}

		internal static float ReadSingle(int offset)
		{
			return BitConverter.ToSingle(embeddedData, offset);
		}

		internal static double ReadDouble(int offset)
		{
			return BitConverter.ToDouble(embeddedData, offset);
		}

		internal static void CopyPrefixedBytes(Array destination, int offset)
		{
			int num = 0;
			// Byte-count prefix: a clear top bit means one byte (0–127), a top pair of 10 gives 14
			// bits over two bytes, and 11 gives 30 bits over four. For example, 0x81 0x02 gives (1
			// << 8) | 2 = 258 and moves the offset forward 2.
			if ((embeddedData[offset] & 128) == 0)
			{
				num = (int)embeddedData[offset++];
			}
			else if ((embeddedData[offset] & 64) == 0)
			{
				num = ((int)(embeddedData[offset] & 127) << 8 | (int)embeddedData[offset + 1]);
				offset += 2;
			}
			else
			{
				num = (((int)(embeddedData[offset] & 63) << 24 | (int)embeddedData[offset + 1] << 16) | (int)embeddedData[offset + 2] << 8 | (int)embeddedData[offset + 3]);
				offset += 4;
			}
			// A count of zero copies nothing, so destination must hold at least the count in
			// bytes.
			if (num < 1)
			{
				return;
			}
			Buffer.BlockCopy(embeddedData, offset, destination, 0, num);
		}

		internal static byte[] embeddedData;
	}
}
