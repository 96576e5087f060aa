/*
 * Hash and Verify share one 48-byte layout: the first 16 bytes hold the salt and the last 32 hold
 * the key. DeriveKey reads only the salt part of whatever buffer it is given. Hash fills the salt
 * before deriving, and Verify passes the decoded stored value so the same salt is reused.
 */
using System;
using System.Security.Cryptography;

namespace Vech_API.Services
{
    /// <summary>
    /// Salted PBKDF2 (HMAC-SHA256) hashes for shop passwords, stored as Base64 of the salt followed by the key.
    /// </summary>
    public static class PasswordHasher
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 100000;

        public static string Hash(string password)
        {
            byte[] hash = new byte[SaltSize + KeySize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(hash, 0, SaltSize);
            }

            // The new key is written after the salt in the same buffer, so the 48 bytes encode to
            // one string that holds both.
            Buffer.BlockCopy(DeriveKey(password, hash), 0, hash, SaltSize, KeySize);
            return Convert.ToBase64String(hash);
        }

        public static bool Verify(string password, string storedPassword)
        {
            byte[] hash;
            try
            {
                hash = Convert.FromBase64String(storedPassword ?? string.Empty);
            }
            catch (FormatException)
            {
                hash = null;
            }

            // A password saved before hashing was introduced is still held as it was typed.
            if (hash == null || hash.Length != SaltSize + KeySize)
                return string.Equals(password, storedPassword, StringComparison.Ordinal);

            byte[] key = DeriveKey(password, hash);
            int difference = 0;
            // OR-ing the XOR of each byte pair visits all 32 bytes even after a mismatch, so the
            // time taken does not depend on where they first differ; the result stays 0 only if
            // every byte matches.
            for (int i = 0; i < KeySize; i++)
            {
                difference |= key[i] ^ hash[SaltSize + i];
            }

            return difference == 0;
        }

        private static byte[] DeriveKey(string password, byte[] hash)
        {
            byte[] salt = new byte[SaltSize];
            Buffer.BlockCopy(hash, 0, salt, 0, SaltSize);
            // A null password is derived as the empty string, so Verify(null, Hash(null)) gives
            // true.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Iterations, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(KeySize);
            }
        }
    }
}
