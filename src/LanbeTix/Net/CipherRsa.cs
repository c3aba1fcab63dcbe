using System;
using System.Security.Cryptography;
using System.Text;

namespace LanbeTix.Net
{
	/// <summary>
	/// RSA decryption with the private key of the pair, given as PEM text (PKCS#1 or PKCS#8), PKCS#1 v1.5 padding.
	/// </summary>
	public class CipherRsa
	{
		/** 復号用の鍵（秘密鍵がないときは null） */
		private readonly RSA mPrivate;

		/// <summary>Makes the cipher from the private key's bytes (PEM text); without one it cannot decrypt.</summary>
		public CipherRsa(byte[] privateKey)
		{
			if (privateKey != null && privateKey.Length > 0)
			{
				mPrivate = RSA.Create();
				mPrivate.ImportFromPem(Encoding.ASCII.GetString(privateKey));
			}
		}

		/// <summary>Decrypts base64 text encrypted with the public key and returns it as UTF-8 text.</summary>
		public string DecryptFromBase64(string base64)
		{
			if (mPrivate == null)
			{
				throw new CryptographicException("CipherRsa: no private key is set");
			}
			byte[] plain = mPrivate.Decrypt(Convert.FromBase64String(base64), RSAEncryptionPadding.Pkcs1);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
