/*
 * Wraps one TripleDES instance to encrypt and decrypt byte arrays, UTF-8 strings and Base64 text.
 * Key and IV pass straight through to that instance, so they must be set, or loaded with
 * FromXMLFile, before encrypting or decrypting; every transform uses the values it holds at call
 * time. The Base64 methods only add UTF-8 and Base64 conversion around EncryptData and
 * DecryptData.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace CDBParse
{
    public class CryptoProviderDES
    {
        private TripleDES cryptoManager;
        public CryptoProviderDES()
        {
            // TripleDES.Create generates a random key and IV, so output produced before a key is
            // set cannot be decrypted by another instance.
            this.cryptoManager = TripleDES.Create();
        }

        #region Initialisationsvektor
        public byte[] IV
        {
            set
            {
                this.cryptoManager.IV = value;
            }
            get
            {
                return this.cryptoManager.IV;
            }
        }
        #endregion
        #region Key
        public byte[] Key
        {
            set
            {
                this.cryptoManager.Key = value;
            }
            get
            {
                return this.cryptoManager.Key;
            }
        }
        #endregion

        
        #region Serialize / Deserialize
        /// <summary>
        /// XmlSerializer writes the public read/write properties, so the file holds Key and IV as
        /// Base64 text.
        /// </summary>
        public void ToXMLFile(string path)
        {
            using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                XmlSerializer xs = new XmlSerializer(typeof(CryptoProviderDES));
                xs.Serialize(file, this);
            }
        }

        /// <summary>
        /// Deserializes a second instance and copies only its Key and IV into this one; other
        /// cipher settings stay as they are.
        /// </summary>
        public void FromXMLFile(string path)
        {
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
            {
                XmlSerializer xs = new XmlSerializer(typeof(CryptoProviderDES));
                CryptoProviderDES cdp = xs.Deserialize(file) as CryptoProviderDES;
                if (cdp != null)
                {
                    this.IV = cdp.IV;
                    this.Key = cdp.Key;
                }
                else
                {
                    throw new InvalidCastException("CryptoProviderDES.FromXMLFile: Konnte nicht auf CryptoProviderDES casten!");
                }
            }
        } 
        #endregion

        #region EncryptData, DecryptData
        /// <summary>
        /// Closing encstream writes the final padded block into mem, so ToArray must follow Close;
        /// with the default padding the output is rounded up to the next multiple of 8 bytes, e.g.
        /// 10 bytes become 16.
        /// </summary>
        public byte[] EncryptData(byte[] source)
        {
            MemoryStream mem = new MemoryStream();
            ICryptoTransform encryptor = this.cryptoManager.CreateEncryptor(this.Key, this.IV);
            CryptoStream encstream = new CryptoStream(mem, encryptor, CryptoStreamMode.Write);
            encstream.Write(source, 0, source.Length);
            encstream.Close();

            return mem.ToArray();
        } 

        /// <summary>
        /// Reads the plaintext in 512-byte chunks into a new stream, which is returned positioned
        /// at its end; callers reset Position before reading it.
        /// </summary>
        public MemoryStream DecryptData(byte[] source)
        {
            MemoryStream memstream = new MemoryStream(source, 0, source.Length);
            ICryptoTransform decryptor = this.cryptoManager.CreateDecryptor(this.Key, this.IV);
            CryptoStream decstream = new CryptoStream(memstream, decryptor, CryptoStreamMode.Read);
            byte[] puffer = new byte[512];
            int z = 0;
            MemoryStream returnval = new MemoryStream();
            while ((z = decstream.Read(puffer, 0, puffer.Length)) > 0)
            {
                returnval.Write(puffer, 0, z);
            }
            return returnval;
        } 
        #endregion


        #region EncryptToBase64String, DecryptFromBase64String
        public string EncryptToBase64String(string source)
        {
            byte[] daten = Encoding.UTF8.GetBytes(source);
            byte[] returnval = this.EncryptData(daten);
            return Convert.ToBase64String(returnval);
        }

        public Stream DecryptFromBase64Stream(string source)
        {
            byte[] daten = Convert.FromBase64String(source);
            MemoryStream returnval = this.DecryptData(daten);
            returnval.Position = 0;
            return returnval;

        }

        /// <summary>
        /// Reverses EncryptToBase64String: Base64 to bytes, decrypt, then decode as UTF-8.
        /// </summary>
        public string DecryptFromBase64String(string source)
        {
            byte[] daten = Convert.FromBase64String(source);
            return Encoding.UTF8.GetString(this.DecryptData(daten).ToArray());
        }
        #endregion
    }
}
