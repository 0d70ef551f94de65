using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Obnevio
{
    /// <summary>
    /// A secret kept only as cipher text (AES, key derived from a key string, random IV, Base64),
    /// decrypted on demand. ToString and Value give a mask of the secret's length, never the secret.
    /// </summary>
    [Serializable]
    public class SecureString
    {
        private const string DefaultKey = "Obnevio.SecureString";
        private const string XmlElementName = "Cipher";

        private readonly string key;
        private string cipher;

        public SecureString()
            : this(null, true, false, null)
        {
        }

        /// <summary>Encrypts the plain text.</summary>
        public SecureString(string plainText)
            : this(plainText, false, false, null)
        {
        }

        /// <summary>Wraps cipher text made by this class (one format is written and read here).</summary>
        public SecureString(string cipher, bool supportLegacyDecryption)
            : this(cipher, true, supportLegacyDecryption, null)
        {
        }

        public SecureString(string value, bool isCipher, string key)
            : this(value, isCipher, false, key)
        {
        }

        /// <summary>The value is cipher text or, when isCipher is false, plain text to encrypt, with the given key.</summary>
        public SecureString(string value, bool isCipher, bool supportLegacyDecryption, string key)
        {
            this.key = string.IsNullOrEmpty(key) ? DefaultKey : key;
            if (isCipher)
                this.cipher = value;
            else
                this.Value = value;
        }

        public string Cipher
        {
            get { return this.cipher; }
            set { this.cipher = value; }
        }

        /// <summary>Setting encrypts the plain text; getting gives the mask, as ToString does.</summary>
        public string Value
        {
            get { return this.ToString(); }
            set { this.cipher = string.IsNullOrEmpty(value) ? null : this.Encrypt(value); }
        }

        public void AssignKey(string cipherText)
        {
            this.cipher = cipherText;
        }

        /// <summary>The plain text; an empty string when nothing is held.</summary>
        public string Decrypt()
        {
            if (string.IsNullOrEmpty(this.cipher))
                return string.Empty;
            byte[] data = Convert.FromBase64String(this.cipher);
            using (Aes aes = this.CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        public SecureString Clone()
        {
            return new SecureString(this.cipher, true, false, this.key);
        }

        /// <summary>Reads the element that WriteXml wrote (by position, whatever its name).</summary>
        public void ReadXml(XmlReader reader)
        {
            string text = reader.ReadElementContentAsString();
            this.cipher = text.Length == 0 ? null : text;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString(XmlElementName, this.cipher ?? string.Empty);
        }

        public override string ToString()
        {
            return new string('*', this.Decrypt().Length);
        }

        public override bool Equals(object obj)
        {
            SecureString other = obj as SecureString;
            return other != null && other.Decrypt() == this.Decrypt();
        }

        public override int GetHashCode()
        {
            return this.Decrypt().GetHashCode();
        }

        private string Encrypt(string plainText)
        {
            using (Aes aes = this.CreateAes())
            {
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    byte[] plain = Encoding.UTF8.GetBytes(plainText);
                    byte[] encrypted = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    output.Write(encrypted, 0, encrypted.Length);
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(this.key));
            }
            return aes;
        }
    }
}
