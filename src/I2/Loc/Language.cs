/*
 * Chooses the localization language at startup by following a chain of files. A lock file one
 * folder above the data folder gives a path prefix. That prefix plus "GPData.path" names a file
 * whose first line is a settings folder, and that folder's Settings.json is decrypted and
 * searched. Start builds a colored log prefix and then sets LocalizationManager.CurrentLanguage
 * from GetLanguageFromGP. Each failed step logs and falls back, either to a fixed per-user
 * settings folder or directly to the default language, so a failed lookup still ends in a language
 * name instead of an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

namespace I2.Loc
{
	public class Language : MonoBehaviour
	{
		/// <summary>
		/// Decrypt uses this as the password for Settings.json, so the derived key and IV depend on
		/// it. Any decryption error is caught in GetLanguageFromGPDATA and yields the default
		/// language.
		/// </summary>
		public static string _KeySalt = "YOUR_KEY_SALT";
		
		// ----------------------------------------- Setup for debug logs ----------------------------------------
		public Color			debugColor = new Color( 0.75f, 1f, 0 );	// Color of the debug logs
		private string			debugPrefixe = string.Empty;			// Debug logs prefixe
		// --------------------------------------------------------------------------------------------------------
		
		private void Start()
		{
			// Built in Start so it uses the debugColor value in effect at runtime. Every later log
			// from this component starts with this prefix.
			debugPrefixe = "<color=#" + ColorUtility.ToHtmlStringRGB( debugColor ) + "><b>[LANGUAGE]</b></color> ";
			LocalizationManager.CurrentLanguage = this.GetLanguageFromGP();

			Debug.Log( debugPrefixe + "Set current language to : " + LocalizationManager.CurrentLanguage );
		}

		/// <summary>
		/// Decrypts a base64 AES-encrypted text with a key derived from the given password
		/// </summary>
		public static string Decrypt(string cipherText, string encryptionKey){
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			using (Aes encryptor = Aes.Create())
			{
				// PBKDF2 stretches the password with the fixed salt given here. This constructor
				// uses the library defaults for iteration count and hash.
				Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(encryptionKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 //salt
    });
				// Key and IV come from one continuous derived stream: the first 32 bytes form the
				// AES-256 key and the next 16 bytes form the IV. Swapping these two calls would
				// change both values.
				encryptor.Key = pdb.GetBytes(32);
				encryptor.IV = pdb.GetBytes(16);
				using (MemoryStream ms = new MemoryStream())
				{
					// The ciphertext is written through a decrypting CryptoStream, so the
					// plaintext lands in ms. Close flushes the last block and strips the padding.
					// MemoryStream.ToArray still works after the stream is closed.
					using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
					{
						cs.Write(cipherBytes, 0, cipherBytes.Length);
						cs.Close();
					}
					// The plaintext bytes are decoded with code page 1252, one character per byte.
					cipherText = Encoding.GetEncoding(1252).GetString(ms.ToArray());
				}
			}
			return cipherText;
		}
		
		/// <summary>
		/// Method that search in gp.lock the PATH for the GP's language. If fail other methods come play too
		/// </summary>
		private string GetLanguageFromGP( string defaultLanguage = "English" )
		{
			string gpLockFile_PATH	= Application.dataPath + "/../gp.lock";
			if( !File.Exists( gpLockFile_PATH ) )
			{
				Debug.Log( debugPrefixe + "Can't find file : " + gpLockFile_PATH + " -> Program started without GP" );
				return defaultLanguage;
			}
			Debug.Log( debugPrefixe + "File found : " + gpLockFile_PATH + " -> Program started with GP" );

			try
			{
				StreamReader reader		= new StreamReader( gpLockFile_PATH );
				string gpPrefix_PATH	= reader.ReadLine();
				reader.Close();
				// ReadLine returns null for an empty file. Both null and "" send the lookup to the
				// fixed per-user folder.
				if( gpPrefix_PATH == null || gpPrefix_PATH == string.Empty )
				{
					Debug.Log( debugPrefixe + "Empty file : " + gpLockFile_PATH );
					return this.GetLanguageFromGPDATA("C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData",defaultLanguage);
				}

				// The first line is used as a raw prefix with no separator added, so it must end
				// with a path separator to point inside a folder.
				string gpLauncherFile_PATH	= gpPrefix_PATH + "GPData.path";
				if( !File.Exists( gpLauncherFile_PATH ) )
				{
					Debug.Log( debugPrefixe + "Can't find GPData.path from gp.lock in : " + gpLauncherFile_PATH );
					return this.GetLanguageFromGPDATA("C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData",defaultLanguage);
				}

				StreamReader reader2	= new StreamReader( gpLauncherFile_PATH );
				string gpData_PATH		= reader2.ReadLine();
				reader2.Close();
				if( gpData_PATH == null || gpData_PATH == string.Empty )
				{
					Debug.Log( debugPrefixe + "Empty file : " + gpLauncherFile_PATH );
					return this.GetLanguageFromGPDATA("C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData",defaultLanguage);
				}

				return this.GetLanguageFromGPDATA( gpData_PATH, defaultLanguage );
			}
			catch( Exception e )
			{
				Debug.LogException( e );
				return defaultLanguage;
			}
		}
		
		/// <summary>
		/// Method that search in GP's settings.
		/// </summary>
		private string GetLanguageFromGPDATA( string GP_DATA_PATH, string defaultLanguage = "English" )
		{
			if( !File.Exists( GP_DATA_PATH + "/Settings.json" ) )
			{
				Debug.Log( debugPrefixe + "Can't find Settings.json in : " + GP_DATA_PATH + "/Settings.json" );
				return defaultLanguage;
			}

			try
			{
				StreamReader reader		= new StreamReader( GP_DATA_PATH + "/Settings.json" );
				string GPDATA_Settings	= reader.ReadToEnd();
				reader.Close();
				// After decryption the language test is a plain substring check: "French" anywhere
				// in the text selects French, and any other content returns defaultLanguage.
				GPDATA_Settings			= Decrypt(GPDATA_Settings,_KeySalt);

				// ------------- Search language in GPDATA -------------
				if( GPDATA_Settings.Contains( "French" ) )
					return "French";

				return defaultLanguage;
			}
			catch( Exception e )
			{
				Debug.LogException( e );
				return defaultLanguage;
			}
		}
	}
}
