/*
 * Signs and checks compiled library archives with RSA over SHA-256 hashes. On the writing side,
 * HashAndSign, or Hash then Sign, adds one signature entry per signed entry, and
 * StorePublicKeyInLib adds the public key as XML. On the reading side, GetInfo reads that key
 * back, derives its token and verifies each entry ending in ".signature" against the entry with
 * the suffix removed. Key files from CreateStrongNameFile hold the private key as XML and are read
 * back by LoadStrongNameFile.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Strong names of compiled libraries: an RSA key signs the hashes of the archive entries; the
	/// public key is stored in the library, its token identifies the publisher.
	/// </summary>
	internal static class StrongName
	{
		internal const string AUX_PUBLICKEY = "__publickey.auxiliary";
		internal const string AUX_SIGNATURE_LEGACY = "__signatures.data.auxiliary";
		/// <summary>
		/// The signature for an entry "a/b.lib" must be named "a/b.lib.signature", because GetInfo
		/// finds the signed entry by stripping this suffix.
		/// </summary>
		internal const string AUX_SIGNATURE_EXT = ".signature";

		internal static byte[] Hash(Stream stream)
		{
			using (SHA256 sha = SHA256.Create())
				return sha.ComputeHash(stream);
		}

		internal static void Sign(ZipArchive zipArchive, byte[] hash, RSA strongName, string stSignatureEntryName)
		{
			// SHA-256 with PKCS#1 v1.5 padding must match the arguments of VerifyHash in GetInfo,
			// or every signature fails.
			byte[] signature = strongName.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			using (Stream stream = zipArchive.CreateEntry(stSignatureEntryName).Open())
				stream.Write(signature, 0, signature.Length);
		}

		internal static void HashAndSign(ZipArchive zipArchive, Stream stream, RSA strongName, string stSignatureEntryName)
		{
			// The position is restored after hashing, so the caller can still read the stream from
			// where it was.
			long nPosition = stream.Position;
			byte[] hash = Hash(stream);
			stream.Position = nPosition;
			Sign(zipArchive, hash, strongName, stSignatureEntryName);
		}

		internal static void StorePublicKeyInLib(ZipArchive zipArchive, RSA strongName)
		{
			// Only the public parameters are written (false), so the archive carries no private
			// key.
			byte[] key = Encoding.UTF8.GetBytes(strongName.ToXmlString(false));
			using (Stream stream = zipArchive.CreateEntry(AUX_PUBLICKEY).Open())
				stream.Write(key, 0, key.Length);
		}

		/// <summary>
		/// The public key token of the library and whether every signature entry matches the entry it signs.
		/// </summary>
		internal static void GetInfo(ZipArchive zipArchive, out string stPublicKeyToken, out bool bVerified)
		{
			stPublicKeyToken = null;
			bVerified = false;
			ZipArchiveEntry keyEntry = zipArchive.GetEntry(AUX_PUBLICKEY);
			// Without a key entry the token stays null and the archive counts as unverified.
			if (keyEntry == null)
				return;
			string stKey;
			using (var reader = new StreamReader(keyEntry.Open(), Encoding.UTF8))
				stKey = reader.ReadToEnd();
			using (RSA rsa = RSA.Create())
			{
				rsa.FromXmlString(stKey);
				stPublicKeyToken = GetPublicKeyToken(rsa);
				// bVerified starts true, and bAny turns it false when no signature entry had a
				// matching signed entry.
				bool bAny = false;
				bVerified = true;
				foreach (ZipArchiveEntry signatureEntry in zipArchive.Entries.Where(e => e.FullName.EndsWith(AUX_SIGNATURE_EXT, StringComparison.Ordinal)).ToArray())
				{
					ZipArchiveEntry signedEntry = zipArchive.GetEntry(signatureEntry.FullName.Substring(0, signatureEntry.FullName.Length - AUX_SIGNATURE_EXT.Length));
					if (signedEntry == null)
					{
						// A signature whose signed entry is missing fails the archive, but the
						// loop still checks the remaining signatures.
						bVerified = false;
						continue;
					}
					bAny = true;
					byte[] hash;
					using (Stream stream = signedEntry.Open())
						hash = Hash(stream);
					byte[] signature;
					using (var ms = new MemoryStream())
					{
						using (Stream stream = signatureEntry.Open())
							stream.CopyTo(ms);
						signature = ms.ToArray();
					}
					bVerified &= rsa.VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				}
				bVerified &= bAny;
			}
		}

		/// <summary>
		/// The last 8 bytes of the SHA-1 hash of the public key, reversed, as hexadecimal text.
		/// </summary>
		internal static string GetPublicKeyToken(RSA strongName)
		{
			byte[] key = Encoding.UTF8.GetBytes(strongName.ToXmlString(false));
			byte[] hash;
			using (SHA1 sha = SHA1.Create())
				hash = sha.ComputeHash(key);
			// From a 20-byte SHA-1 hash it takes bytes 12..19, reverses them and writes them as 16
			// lower-case hex digits.
			return string.Concat(hash.Skip(hash.Length - 8).Reverse().Select(b => b.ToString("x2")));
		}

		internal static void CreateStrongNameFile(string stPath)
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.KeySize = 2048;
				// ToXmlString(true) includes the private parameters, so this file is the signing
				// key itself.
				File.WriteAllText(stPath, rsa.ToXmlString(true));
			}
		}

		internal static RSA LoadStrongNameFile(string stPath)
		{
			RSA rsa = RSA.Create();
			// The caller owns the returned RSA and has to dispose it.
			rsa.FromXmlString(File.ReadAllText(stPath));
			return rsa;
		}
	}
}
