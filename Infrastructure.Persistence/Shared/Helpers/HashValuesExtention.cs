using System;
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    public static class HashValuesExtention
    {
        /// <summary>
        /// The SHA-512 hash of the text's UTF-8 bytes as lowercase hex.
        /// </summary>
        public static string CreateSHA512(string value) =>
            Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(value)));
    }
}
