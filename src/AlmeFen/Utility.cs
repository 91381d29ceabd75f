/*
 * Computes MD5 hashes of files, streams or byte arrays as uppercase hex strings, and compares two
 * hashes without regard to case. The file overload opens the file and delegates to the stream
 * overload, which reads the whole content and delegates to the byte overload.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// ユーティリティ
	/// </summary>
	//-----------------------------------------------------------------------
	public class Utility
	{
		/// <summary>
		/// prefsのキー
		/// </summary>
		private const string prefs_key = "DbgNoCheckAssetBundleHash";

		/// <summary>
		/// ファイルパスから合致するMD5を取得.
		/// </summary>
		public static string GetMD5Hash( string filePath )
		{
			try {
				using ( FileStream fs = new FileStream( filePath, FileMode.Open, FileAccess.Read, FileShare.Read ) ) {
					// If opening or reading fails, the exception's message is returned in place of
					// a hash. It will not match a stored hash, so CheckState marks the entry
					// NotExists.
					return GetMD5Hash( fs );
				}
			} catch( System.Exception exception ) {
				return exception.Message;
			}
		}

		/// <summary>
		/// ファイルストリームからMD5を取得.
		/// </summary>
		public static string GetMD5Hash( FileStream fs )
		{
			// The whole file is read into memory at once. Disposing the reader also closes the
			// stream.
			using ( BinaryReader reader = new BinaryReader( fs ) ) {
				byte[] bytes = reader.ReadBytes( (int)fs.Length);
				return GetMD5Hash( bytes );
			}
		}

		/// <summary>
		/// MD5の取得.
		/// </summary>
		public static string GetMD5Hash( byte[] binary )
		{
			MD5 md5 = MD5.Create();
			byte[] hash = md5.ComputeHash( binary );
			md5.Clear();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++) {
				// Each byte becomes two uppercase hex digits, so MD5's 16 bytes give a
				// 32-character string.
				sb.Append(string.Format("{0:X2}", hash[i]));
			}
			return sb.ToString();
		}

		/// <summary>
		/// ハッシュの一致判定.
		/// </summary>
		public static bool isSameHash( string hash, string md5 )
		{
			return string.Compare( hash, md5, true ) == 0;
		}

		/// <summary>
		/// 不一致に対しての処理をしないフラグをセット.
		/// </summary>
		public static void setNoCheckHashFlag( bool on )
		{
		}

		/// <summary>
		/// 不一致に対しての処理をしないフラグを取得.
		/// </summary>
		public static bool isNoCheckHash()
		{
			return false;
		}
	}

}	// AlmeFen
