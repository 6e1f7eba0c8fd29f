// Stand-in for the phone's ProtectedData (System.Security.Cryptography): a small working
// replacement. It encrypts with AES-GCM under a key of this machine's user, kept in its own file
// apart from the app's saved files, and refuses bytes it did not protect.
using System.IO;

namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            // The output is the nonce, then the tag, then the ciphertext: 5 bytes protect to 12 +
            // 16 + 5 = 33 bytes, so blobs from the phone's own ProtectedData can't be read here.
            byte[] result = new byte[NonceSize + TagSize + userData.Length];
            Span<byte> nonce = result.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (AesGcm aes = new AesGcm(Key(), TagSize))
            {
                aes.Encrypt(nonce, userData, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize), optionalEntropy);
            }
            return result;
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            if (encryptedData.Length < NonceSize + TagSize)
            {
                throw new CryptographicException("The data was not protected here.");
            }
            byte[] result = new byte[encryptedData.Length - NonceSize - TagSize];
            using (AesGcm aes = new AesGcm(Key(), TagSize))
            {
                aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize), encryptedData.AsSpan(NonceSize, TagSize), result, optionalEntropy);
            }
            return result;
        }

        /// <summary>The user's key, made on first use.</summary>
        private static byte[] Key()
        {
            // The key sits in a plain file under the user's local application data, not in a store
            // the platform keeps; deleting that file makes every earlier result unreadable.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PhoneProtectedData");
            string file = Path.Combine(folder, "key");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(folder);
                byte[] key = RandomNumberGenerator.GetBytes(32);
                using (FileStream stream = new FileStream(file, FileMode.CreateNew))
                {
                    stream.Write(key, 0, key.Length);
                }
                if (!OperatingSystem.IsWindows())
                {
                    File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }
            }
            return File.ReadAllBytes(file);
        }
    }
}
