/*
 * DES encryption and decryption in the provider's default mode and padding, CBC with PKCS7. The
 * overloads differ in input and output form: a UTF-8 string or raw bytes goes in, and Base64 text
 * or raw bytes comes out. Each call builds its own provider, writes the whole input through a
 * CryptoStream into a MemoryStream, and calls FlushFinalBlock before reading the result. Text keys
 * and IVs are UTF-8 encoded and must come to exactly 8 bytes, or the Key or IV setter throws
 * CryptographicException. A value decrypts only with the same key and IV and the matching output
 * form.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Pelberia.Common
{
	public class DESCrypto
	{
		public DESCrypto()
		{
		}

		/// <summary>
		/// 加密函数
		/// </summary>
		/// <param name="inputByteArray">字节数组</param>
		/// <param name="sKey">密钥</param>
		/// <param name="sIV">初始化向量</param>
		/// <returns></returns>
		public string EncryptString(byte[] inputByteArray, string sKey, string sIV)
		{
			// Encrypts raw bytes and returns Base64 text; it is the only overload that closes the
			// stream and releases the transform and provider itself.
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			// An 8-character ASCII key gives the required 8 bytes, but one non-ASCII character
			// takes 2 or more bytes in UTF-8 and makes the size invalid.
			descsp.Key = Encoding.UTF8.GetBytes(sKey);
			descsp.IV = Encoding.UTF8.GetBytes(sIV);
			MemoryStream ms = new MemoryStream();
			ICryptoTransform encryptor = descsp.CreateEncryptor();
			CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
			cs.Write(inputByteArray, 0, inputByteArray.Length);
			// FlushFinalBlock writes the padded last block. For example, 3 input bytes pad to 8
			// and give 12 Base64 characters, and 8 input bytes gain a full padding block, giving
			// 16 bytes and 24 characters.
			cs.FlushFinalBlock();
			// The Base64 text is read before the stream is closed and the objects are released.
			string result = Convert.ToBase64String(ms.ToArray());
			cs.Close();
			encryptor.Dispose();
			descsp.Clear();
			return result;
		}

		/// <summary>
		/// 字符串加密函数
		/// </summary>
		/// <param name="pToEncrypt">待加密字符串</param>
		/// <param name="sKey">密钥</param>
		/// <returns></returns>
		public string EncryptString(string pToEncrypt, string sKey, string sIV)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			// Called with a string first argument, EncryptString picks this overload rather than
			// the byte[] one; the text is UTF-8 encoded before encryption.
			byte[] inputByteArray=Encoding.UTF8.GetBytes(pToEncrypt);;
			descsp.Key = Encoding.UTF8.GetBytes(sKey);
			descsp.IV = Encoding.UTF8.GetBytes(sIV);
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();
			string result = Convert.ToBase64String(ms.ToArray());
			return result;

		}

		/// <summary>
		/// 加密函数
		/// </summary>
		/// <param name="pToEncrypt"></param>
		/// <param name="sKey"></param>
		/// <param name="sIV"></param>
		/// <returns></returns>
		public string EncryptString(string pToEncrypt, byte[] sKey, byte[] sIV)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			byte[] inputByteArray=Encoding.UTF8.GetBytes(pToEncrypt);;
			// The byte arrays are used as they are and must each be 8 bytes long.
			descsp.Key =sKey;
			descsp.IV = sIV;
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();
			string result = Convert.ToBase64String(ms.ToArray());
			return result;

		}


		/// <summary>
		/// byte数组加密函数
		/// </summary>
		/// <param name="inputByteArray">字节数组</param>
		/// <param name="sKey">密钥</param>
		/// <param name="sIV">初始化向量</param>
		/// <returns></returns>
		public byte[] EncryptBytes(byte[] inputByteArray, string sKey, string sIV)
		{
			// Returns the raw ciphertext instead of Base64, so the output fits only a decryption
			// path that takes bytes, not the Base64-reading DecryptBytes overloads.
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			descsp.Key = Encoding.UTF8.GetBytes(sKey);
			descsp.IV = Encoding.UTF8.GetBytes(sIV);
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();
			return ms.ToArray();
		}

		/// <summary>
		/// byte数组加密函数
		/// </summary>
		/// <param name="pToEncrypt">待加密字符串</param>
		/// <param name="sKey">密钥</param>
		/// <param name="sIV">初始化向量</param>
		/// <returns></returns>
		public byte[] EncryptBytes(string pToEncrypt, string sKey, string sIV)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			// Same as the byte[] overload, but the UTF-8 bytes of the string are encrypted.
			byte[] inputByteArray=Encoding.UTF8.GetBytes(pToEncrypt);;
			descsp.Key = Encoding.UTF8.GetBytes(sKey);
			descsp.IV = Encoding.UTF8.GetBytes(sIV);
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();
			return ms.ToArray();
		}


		/// <summary>
		/// 解密函数
		/// </summary>
		/// <param name="pToDecrypt"></param>
		/// <param name="sKey"></param>
		/// <returns></returns>
		public string DecryptString(string pToDecrypt, string sKey)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
		    
			// Input that is not valid Base64 throws FormatException before any decryption is done.
			byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
			descsp.Key = Encoding.UTF8.GetBytes( sKey );
			// The key string is also used as the IV, so this overload only reverses data encrypted
			// with an IV equal to its key.
			descsp.IV = Encoding.UTF8.GetBytes(  sKey );
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			// A wrong key, IV or truncated input usually makes FlushFinalBlock throw
			// CryptographicException because the padding does not check out.
			cs.FlushFinalBlock();
		    // MemoryStream.ToArray still returns the written bytes after the stream is closed, so
		    // the result can be read below.
		    ms.Close();
			cs.Close();
			return Encoding.UTF8.GetString( ms.ToArray());
		}


		/// <summary>
		/// 解密函数
		/// </summary>
		/// <param name="pToDecrypt"></param>
		/// <param name="sKey"></param>
		/// <param name="sIV"></param>
		/// <returns></returns>
		public string DecryptString(string pToDecrypt, string sKey, string sIV)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
		    
			// Reverses the Base64 output of the string-returning EncryptString overloads that take
			// a key and an IV, and decodes the plain bytes as UTF-8.
			byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
			descsp.Key = Encoding.UTF8.GetBytes( sKey );
			descsp.IV = Encoding.UTF8.GetBytes(  sIV );
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			cs.FlushFinalBlock();
			ms.Close();
			cs.Close();

			return Encoding.UTF8.GetString( ms.ToArray());
		}




		/// <summary>
		/// byte数组解密函数
		/// </summary>
		/// <param name="pToDecrypt">待解密数组</param>
		/// <param name="sKey">密钥</param>
		/// <returns></returns>
		public byte[] DecryptBytes(string pToDecrypt, string sKey)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
		    
			// Returns the decrypted bytes with no text decoding; the IV equals the key, as in the
			// two-argument DecryptString.
			byte[] inputByteArray =Convert.FromBase64String(pToDecrypt);
			descsp.Key = Encoding.UTF8.GetBytes( sKey );
			descsp.IV = Encoding.UTF8.GetBytes(  sKey );
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			cs.FlushFinalBlock();
			ms.Close();
			cs.Close();
			return ms.ToArray();
		}

		/// <summary>
		/// byte数组解密函数
		/// </summary>
		/// <param name="pToDecrypt"></param>
		/// <param name="sKey"></param>
		/// <param name="sIV"></param>
		/// <returns></returns>
		public byte[] DecryptBytes(string pToDecrypt, string sKey, string sIV)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
		    
			// Reverses Base64 output whose plain content was arbitrary bytes, using a separate key
			// and IV.
			byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
			descsp.Key = Encoding.UTF8.GetBytes( sKey );
			descsp.IV = Encoding.UTF8.GetBytes(  sIV );
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			cs.FlushFinalBlock();
			ms.Close();
			cs.Close();
			return ms.ToArray();
		}



		/// <summary>
		/// 加密函数
		/// </summary>
		/// <param name="pToEncrypt">加密值</param>
		/// <returns></returns>
		public string EncryptString(string pToEncrypt)
		{
			// An empty string returns an empty string without encryption; null passes this check,
			// and Encoding.GetBytes then throws ArgumentNullException.
			if(pToEncrypt=="")
				return "";
			// The key and IV come from fixed Base64 literals in this class, so the output can only
			// be reversed by DecryptString(string) or by code that uses the same literals.
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			byte[] inputByteArray=Encoding.UTF8.GetBytes(pToEncrypt);;
		    
			//DES密钥  长度必须是8位
			//初始化向量 可以为任意内容
			descsp.Key=Convert.FromBase64String("S0VZX0tFWV8=");
			descsp.IV=Convert.FromBase64String("SVZfSVZfSVY=");
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			cs.FlushFinalBlock();
			string resultStr=Convert.ToBase64String(ms.ToArray());
			return resultStr;
		}
		/// <summary>
		/// 解密函数
		/// </summary>
		/// <param name="pToDecrypt">解密值</param>
		/// <returns></returns>
		public string DecryptString(string pToDecrypt)
		{
			// Mirrors EncryptString(string): empty input returns an empty string, and other input
			// is Base64-decoded, then decrypted with the same fixed key and IV.
			if(pToDecrypt=="")
				return "";
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			byte[] inputByteArray=Convert.FromBase64String(pToDecrypt);
			descsp.Key=Convert.FromBase64String("S0VZX0tFWV8=");
			descsp.IV=Convert.FromBase64String("SVZfSVZfSVY=");
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			cs.FlushFinalBlock();
			ms.Close();
			cs.Close();
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}
}
