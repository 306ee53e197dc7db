using System.Security.Cryptography;
using System.Text;

namespace HelperCommon
{
    public static class EncryptManagement
    {
        /// <summary>
        /// SHA-256 of the UTF-8 text as 64 lower-case hex digits; the same text always gives the same value.
        /// </summary>
        public static string PasswordEncrypt(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
                StringBuilder result = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    result.Append(b.ToString("x2"));
                }
                return result.ToString();
            }
        }
    }
}
