/*
 * Turns a password-protected workbook file into a plain package file. DecryptToPackage opens the
 * compound file, parses the EncryptionInfo stream, derives an AES key from the password and salt,
 * and checks it against the stored verifier. Only then does it decrypt the EncryptedPackage stream
 * block by block into the output file. A missing stream, an unsupported format, a wrong password
 * or one of the caught exception types gives false.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using OpenMcdf;

namespace JalvoRia.Xlsx
{
	internal class Crypt
	{
		private const int		SPIN_COUNT = 50000;
		private const int		SHA1_SIZE = 20;
		private const int		AES_BLOCK = 16;
		private const int		PACKAGE_BUFFER_SIZE = 4096;

		private class EncryptionInfo
		{
			internal int		keySize;
			internal byte[]		salt;
			internal byte[]		encryptedVerifier;
			internal int		verifierHashSize;
			internal byte[]		encryptedVerifierHash;
		}

		internal bool DecryptToPackage(string encryptedFileName, string packageFileName, string password)
		{
			if (password == null)
			{
				return false;
			}
			try
			{
				using (RootStorage root = RootStorage.OpenRead(encryptedFileName))
				{
					CfbStream infoStream;
					if (root.TryOpenStream("EncryptionInfo", out infoStream) == false)
					{
						return false;
					}
					EncryptionInfo info;
					using (infoStream)
					{
						byte[] infoData = new byte[infoStream.Length];
						infoStream.ReadExactly(infoData);
						info = ParseEncryptionInfo(infoData);
					}
					if (info == null)
					{
						return false;
					}

					// keySize is in bits, so AES-128 asks DeriveKey for 128 / 8 = 16 bytes.
					byte[] key = DeriveKey(info.salt, password, info.keySize / 8);
					using (Aes aes = Aes.Create())
					{
						aes.Key = key;
						// A wrong password fails here, before the output file is created.
						if (VerifyKey(aes, info) == false)
						{
							return false;
						}
						CfbStream packageStream;
						if (root.TryOpenStream("EncryptedPackage", out packageStream) == false)
						{
							return false;
						}
						using (packageStream)
						{
							return DecryptPackage(aes, packageStream, packageFileName);
						}
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is FormatException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is CryptographicException)
			{
				return false;
			}
		}

		// Only the standard encryption with AES and SHA-1 is read; anything else gives null.
		private static EncryptionInfo ParseEncryptionInfo(byte[] data)
		{
			ReadOnlySpan<byte> span = data;
			if (span.Length < 12)
			{
				return null;
			}
			int versionMajor = BinaryPrimitives.ReadUInt16LittleEndian(span);
			int versionMinor = BinaryPrimitives.ReadUInt16LittleEndian(span.Slice(2));
			EncryptionFlags flags = (EncryptionFlags)BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(4));
			int headerSize = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(8));
			// Accepts minor version 2 with major 2 to 4, requires both the CryptoAPI and AES flags
			// and rejects external encryption; the header must be at least 32 bytes and fit after
			// the 12-byte preamble.
			if (versionMinor != 2 || versionMajor < 2 || versionMajor > 4 ||
				(flags & (EncryptionFlags.fCryptoAPI | EncryptionFlags.fAES)) != (EncryptionFlags.fCryptoAPI | EncryptionFlags.fAES) ||
				(flags & EncryptionFlags.fExternal) != 0 ||
				headerSize < 32 || headerSize > span.Length - 12)
			{
				return null;
			}

			// The header fields used here sit at offsets 8, 12, 16 and 20: algorithm, hash
			// algorithm, key size in bits and provider type.
			ReadOnlySpan<byte> header = span.Slice(12, headerSize);
			AlgId algId = (AlgId)BinaryPrimitives.ReadInt32LittleEndian(header.Slice(8));
			AlgHashId algHashId = (AlgHashId)BinaryPrimitives.ReadInt32LittleEndian(header.Slice(12));
			int keySize = BinaryPrimitives.ReadInt32LittleEndian(header.Slice(16));
			ProviderType providerType = (ProviderType)BinaryPrimitives.ReadInt32LittleEndian(header.Slice(20));
			// the CSP name that follows only names the provider; the key size and algorithm already tell all
			if (algId == AlgId.ByFlags)
			{
				algId = AlgId.AES128;
			}
			int expectedKeySize = algId == AlgId.AES128 ? 128 : algId == AlgId.AES192 ? 192 : algId == AlgId.AES256 ? 256 : 0;
			// A key size of 0 means the size implied by the algorithm; otherwise the two must
			// agree, so AES-192 with a key size of 256 is refused.
			if (keySize == 0)
			{
				keySize = expectedKeySize;
			}
			if (expectedKeySize == 0 || keySize != expectedKeySize ||
				(algHashId != AlgHashId.SHA1 && algHashId != AlgHashId.Any) ||
				(providerType != ProviderType.AES && providerType != ProviderType.Any))
			{
				return null;
			}

			// The verifier block starts right after the header: salt size, 16-byte salt, 16-byte
			// encrypted verifier, hash size, then 32 encrypted hash bytes, so at least 72 bytes.
			ReadOnlySpan<byte> verifier = span.Slice(12 + headerSize);
			if (verifier.Length < 4)
			{
				return null;
			}
			int saltSize = BinaryPrimitives.ReadInt32LittleEndian(verifier);
			if (saltSize != 16 || verifier.Length < 4 + 16 + 16 + 4 + 32)
			{
				return null;
			}
			EncryptionInfo info = new EncryptionInfo();
			info.keySize = keySize;
			info.salt = verifier.Slice(4, 16).ToArray();
			info.encryptedVerifier = verifier.Slice(20, 16).ToArray();
			info.verifierHashSize = BinaryPrimitives.ReadInt32LittleEndian(verifier.Slice(36));
			info.encryptedVerifierHash = verifier.Slice(40, 32).ToArray();
			if (info.verifierHashSize != SHA1_SIZE)
			{
				return null;
			}
			return info;
		}

		/// <summary>
		/// Hashes the salt followed by the UTF-16LE password, then rehashes 50000 times with the
		/// round number in front of the previous hash, and hashes the result with a zero block
		/// number appended. That hash is XORed into two 64-byte buffers of 0x36 and 0x5C, each
		/// buffer is hashed, and the key is the first keyLength of the joined 40 bytes; AES-256
		/// takes 32 of them.
		/// </summary>
		private static byte[] DeriveKey(byte[] salt, string password, int keyLength)
		{
			byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
			byte[] first = new byte[salt.Length + passwordBytes.Length];
			salt.CopyTo(first, 0);
			passwordBytes.CopyTo(first, salt.Length);

			// iterator (4 bytes) followed by the previous hash
			byte[] round = new byte[4 + SHA1_SIZE];
			SHA1.HashData(first, round.AsSpan(4));
			byte[] hash = new byte[SHA1_SIZE];
			for (int i = 0; i < SPIN_COUNT; i++)
			{
				BinaryPrimitives.WriteInt32LittleEndian(round, i);
				SHA1.HashData(round, hash);
				hash.CopyTo(round, 4);
			}

			// the hash followed by block number 0
			byte[] final = new byte[SHA1_SIZE + 4];
			hash.CopyTo(final, 0);
			byte[] hFinal = SHA1.HashData(final);

			byte[] buf1 = new byte[64];
			byte[] buf2 = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				buf1[i] = (byte)(0x36 ^ (i < SHA1_SIZE ? hFinal[i] : 0));
				buf2[i] = (byte)(0x5C ^ (i < SHA1_SIZE ? hFinal[i] : 0));
			}
			byte[] derived = new byte[SHA1_SIZE * 2];
			SHA1.HashData(buf1, derived);
			SHA1.HashData(buf2, derived.AsSpan(SHA1_SIZE));
			return derived.AsSpan(0, keyLength).ToArray();
		}

		private static bool VerifyKey(Aes aes, EncryptionInfo info)
		{
			// The 16-byte verifier and the 32-byte hash are decrypted as raw ECB blocks; the SHA-1
			// of the verifier must equal the first 20 decrypted hash bytes.
			byte[] verifier = aes.DecryptEcb(info.encryptedVerifier, PaddingMode.None);
			byte[] verifierHash = aes.DecryptEcb(info.encryptedVerifierHash, PaddingMode.None);
			byte[] expected = SHA1.HashData(verifier);
			return CryptographicOperations.FixedTimeEquals(expected, verifierHash.AsSpan(0, info.verifierHashSize));
		}

		private static bool DecryptPackage(Aes aes, Stream packageStream, string packageFileName)
		{
			byte[] sizeData = new byte[8];
			packageStream.ReadExactly(sizeData);
			// The stream opens with the plain package size as a little-endian 64-bit number.
			long remaining = BinaryPrimitives.ReadInt64LittleEndian(sizeData);
			long available = packageStream.Length - 8;
			// the data is whole AES blocks, so the stream must hold the size rounded up to a block
			if (remaining < 0 || remaining > available || (remaining + AES_BLOCK - 1) / AES_BLOCK * AES_BLOCK > available)
			{
				return false;
			}

			byte[] encrypted = new byte[PACKAGE_BUFFER_SIZE];
			byte[] plain = new byte[PACKAGE_BUFFER_SIZE];
			using (FileStream output = new FileStream(packageFileName, FileMode.Create, FileAccess.Write))
			{
				while (remaining > 0)
				{
					// Reads at most 4096 bytes, and at the end only the remaining size rounded up
					// to a block, but writes only real package bytes: with 5000 bytes left it
					// reads 4096 then 912 and writes 4096 then 904.
					int size = (int)Math.Min(PACKAGE_BUFFER_SIZE, (remaining + AES_BLOCK - 1) / AES_BLOCK * AES_BLOCK);
					packageStream.ReadExactly(encrypted, 0, size);
					aes.DecryptEcb(encrypted.AsSpan(0, size), plain, PaddingMode.None);
					int count = (int)Math.Min(remaining, size);
					output.Write(plain, 0, count);
					remaining -= count;
				}
			}
			return true;
		}
	}
}
