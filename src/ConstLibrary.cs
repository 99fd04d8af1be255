/*
 * Shows OK-only error and information message boxes for the screens, and hashes and checks the
 * administrator password with PBKDF2-SHA256. HashPassword draws a random 16-byte salt, derives a
 * 32-byte key through DeriveKey and stores both as Base64 joined by a colon. VerifyPassword splits
 * that string, derives a key again with the stored salt and compares the two keys.
 */
using System;
using System.Security.Cryptography;
using System.Windows;

namespace RoomReservationSystemForAccess
{
    /// <summary>
    /// 各画面からメッセージボックスを表示するための共通処理と、管理者パスワードのハッシュ化
    /// </summary>
    public static class ConstLibrary
    {
        public static void ShowErrorMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowInfoMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 管理者パスワードを "ソルト:ハッシュ"（どちらも Base64、PBKDF2-SHA256）にして返します。
        /// </summary>
        public static string HashPassword(string password)
        {
            // A fresh random salt on each call means hashing the same password twice gives
            // different stored strings, so VerifyPassword must read the salt back from the stored
            // value.
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(DeriveKey(password, salt));
        }

        /// <summary>
        /// 入力されたパスワードが HashPassword で保存した値と一致すれば true
        /// </summary>
        public static bool VerifyPassword(string password, string stored)
        {
            // A value without exactly one colon returns false, while text that is not valid Base64
            // in either part makes Convert.FromBase64String throw.
            string[] parts = stored.Split(':');
            if (parts.Length != 2)
            {
                return false;
            }
            byte[] expected = Convert.FromBase64String(parts[1]);
            byte[] actual = DeriveKey(password, Convert.FromBase64String(parts[0]));
            // A length mismatch already makes diff nonzero, and the loop ORs in every byte
            // difference instead of stopping at the first one that differs.
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
            {
                diff |= expected[i] ^ actual[i];
            }
            return diff == 0;
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            // Changing the iteration count or the 32-byte key length makes every previously stored
            // value fail verification.
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, 100000, HashAlgorithmName.SHA256))
            {
                return kdf.GetBytes(32);
            }
        }
    }
}
