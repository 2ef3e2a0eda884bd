/*
 * Wraps Unity's PlayerPrefs so that both the name and the value of every entry are stored as
 * Base64 text of AES ciphertext made with one static key and IV. Initialize must run before any
 * method that encrypts or decrypts, or the argument checks in the helpers throw. Lookups work
 * because encrypting the same name with the same key and IV always gives the same Base64 text, so
 * the stored name can be recomputed. Numbers are kept as strings and parsed back on reading,
 * falling back to the default when parsing fails.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class SecuredPlayerPrefs
{
	/// <summary>
	/// Set only by Initialize and shared by every call of the class.
	/// </summary>
	static byte[] key;

	static byte[] IV;

	/// <summary>
	/// Clears every PlayerPrefs entry, including ones not written through this class, and needs no
	/// key.
	/// </summary>
	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}

	public static void DeleteKey(string key)
	{
		// The name is encrypted so it matches the stored one written by SetString.
		PlayerPrefs.DeleteKey(Encrypt(key));
	}

	public static float GetFloat(string key)
	{
		return GetFloat(key, 0);
	}

    public static float GetFloat(string key, float defaultValue, bool isDecrypt = true)
	{
        var valueOut = defaultValue;
        string value = GetString(key);
        // A missing key yields an empty string, which fails to parse, so defaultValue is returned;
        // the same goes for stored text that is not a number. Example: stored 2.5 returns 2.5, a
        // missing entry returns defaultValue.
        if (float.TryParse(value, out valueOut))
		{
            return valueOut;
		}
		return defaultValue;
	}

	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}

    public static int GetInt(string key, int defaultValue, bool isDecrypt = true)
    {
        var valueOut = defaultValue;
        string value = GetString(key);
        // As in GetFloat, a missing or non-numeric entry gives defaultValue.
        if (int.TryParse(value, out valueOut))
        {
            return valueOut;
        }
        return defaultValue;
    }

    public static string GetString(string key)
    {
        // Raw Base64 ciphertext, or an empty string when the key is absent, which Decrypt passes
        // through unchanged.
        string encryptedValue = GetRawString(key);

        return Decrypt(encryptedValue);
    }

    public static string GetRawString(string key)
    {
        string encryptedKey = Encrypt(key);
        string value       = PlayerPrefs.GetString(encryptedKey);

        return value;
    }


    public static string GetString(string key, string defaultValue)
    {
        string encryptedValue = GetRawString(key, defaultValue);

        return Decrypt(encryptedValue);
    }

    public static string GetRawString(string key, string defaultValue)
    {
        string encryptedKey          = Encrypt(key);
        // The default is encrypted too, so decrypting a missing entry yields defaultValue itself;
        // a null default makes Encrypt throw.
        string encryptedDefaultValue = Encrypt(defaultValue);

		string value = PlayerPrefs.GetString(encryptedKey, encryptedDefaultValue);

        return value;
    }


	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(Encrypt(key));
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

    public static void SetFloat(string key, float value)
    {
        // Convert.ToString formats with the current culture, as float.TryParse in GetFloat parses
        // with it, so values round-trip while the culture stays the same.
        string floatString = Convert.ToString(value);
        SetString(key, floatString);
	}

    public static void SetInt(string key, int value)
    {
        string intString 	= Convert.ToString(value);
        SetString(key, intString); 
	}

	public static void SetString(string key, string value)
    {
		// Both name and value pass through Encrypt, so even an empty value is stored as one
		// encrypted padding block rather than as an empty string.
		PlayerPrefs.SetString(Encrypt(key), Encrypt(value)); 
    }

	public static void Initialize(string keyText, string ivText)
    {
        // Both strings must be Base64; the decoded key must be a length AES accepts (16, 24 or 32
        // bytes) and the IV 16 bytes, checked when the algorithm object is given them.
        key             = Convert.FromBase64String(keyText);
        IV              = Convert.FromBase64String(ivText);
    }

	public static void Initialize(byte[] keyArray, byte[] IVArray)
    {
        // Arrays are stored by reference, so later changes to them by the caller affect every
        // following call.
        key = keyArray;
        IV  = IVArray;
    }

    public static string Encrypt(string plainText)
    {
        // Base64 turns the ciphertext bytes into text that PlayerPrefs can store.
        byte[]  encrypted   = EncryptStringToBytes(plainText, key, IV);
        string  result      = Convert.ToBase64String(encrypted);
      
        return  result;
    }

    static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
    {
        // Check arguments. 
        if (plainText == null || plainText.Length < 0)
        {
            throw new ArgumentNullException("plainText");
        }

        // A null or empty key or IV throws before any crypto object is made, which is what happens
        // when Initialize was never called.
        if (Key == null || Key.Length <= 0)
        {
            throw new ArgumentNullException("Key");
        }

        if (IV == null || IV.Length <= 0)
        {
            throw new ArgumentNullException("IV");
        }

        byte[] encrypted;

        // Create an RijndaelManaged object 
        // with the specified key and IV.
        using (RijndaelManaged rijAlg = new RijndaelManaged())
        {
            // RijndaelManaged keeps its default 128-bit block, CBC mode and PKCS7 padding, so the
            // output is always a multiple of 16 bytes.
            rijAlg.Key = Key;
            rijAlg.IV = IV;

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

            // Create the streams used for encryption. 
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // StreamWriter writes UTF-8; disposing it also closes the CryptoStream, which
                    // writes the final padded block.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }

                    // Read only after the writer is disposed so the last block is included; e.g.
                    // an empty string gives 16 bytes, 24 Base64 characters.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        // Return the encrypted bytes from the memory stream. 
        return encrypted;
    }

    public static string Decrypt(string cipherText)
    {
        string  result; 

        // Null or empty input is returned as is, which is how missing entries come back empty
        // instead of throwing.
        if (string.IsNullOrEmpty(cipherText))
            return cipherText;

        // Text that is not valid Base64 throws here.
        byte[]  cipherBytes         = Convert.FromBase64String(cipherText); 
        result                      = DecryptStringFromBytes(cipherBytes, key, IV);
       
        return  result;
    }

    static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        // Check arguments. 
        if (cipherText == null || cipherText.Length <= 0)
        {
            throw new ArgumentNullException("cipherText");
        }

        if (Key == null || Key.Length <= 0)
        {
            throw new ArgumentNullException("Key");
        }

        if (IV == null || IV.Length <= 0)
        {
            throw new ArgumentNullException("IV");
        }

        // Declare the string used to hold 
        // the decrypted text. 
        string plaintext = null;
                    
        
        using (RijndaelManaged rijAlg = new RijndaelManaged())
        {
            rijAlg.Key = Key;
            rijAlg.IV = IV;

            // Create a decrytor to perform the stream transform.
            ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

            // Create the streams used for decryption. 
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                // In read mode the stream decrypts as the reader pulls bytes and strips the
                // padding at the end.
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    // StreamReader defaults to UTF-8, matching the writer in EncryptStringToBytes.
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {

                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return plaintext;
    }
}
