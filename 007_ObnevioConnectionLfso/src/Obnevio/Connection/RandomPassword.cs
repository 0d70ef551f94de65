using System.Security.Cryptography;
using System.Text;

namespace Obnevio.Connection
{
    /// <summary>Random passwords for accounts that the product sets up itself.</summary>
    public static class RandomPassword
    {
        const string Characters = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789!#$%*+-=?@_";

        /// <summary>A password of <paramref name="minLength"/> to <paramref name="maxLength"/> characters drawn by a cryptographic generator.</summary>
        public static string Generate(int minLength, int maxLength)
        {
            using (var random = new RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[maxLength + 1];
                random.GetBytes(bytes);
                int length = minLength + bytes[maxLength] % (maxLength - minLength + 1);
                var password = new StringBuilder(length);
                for (int i = 0; i < length; i++)
                    password.Append(Characters[bytes[i] % Characters.Length]);
                return password.ToString();
            }
        }
    }
}
