namespace JalleVik.CoreSystems.Database.Encrypts
{
    /// <summary>
    /// Overloads without a key use the implementation's default key. Text must be decrypted with
    /// the same key it was encrypted with, so default-key output needs the keyless Decrypt.
    /// </summary>
    public interface IEncrypt
    {
        /// <summary>
        /// Encrypts plain text using the default key.
        /// </summary>
        /// <param name="plainText">The text to encrypt. Must not be null.</param>
        /// <returns>The encrypted text.</returns>
        string Encrypt(string plainText);

        /// <summary>
        /// Encrypts plain text using a custom key.
        /// </summary>
        /// <param name="plainText">The text to encrypt. Must not be null.</param>
        /// <param name="key">The custom encryption key.</param>
        /// <returns>The encrypted text.</returns>
        string Encrypt(string plainText, string key);

        /// <summary>
        /// Decrypts cipher text using the default key.
        /// </summary>
        /// <param name="cipherText">The text to decrypt. Must not be null.</param>
        /// <returns>The decrypted text.</returns>
        string Decrypt(string cipherText);

        /// <summary>
        /// Decrypt an encrypted string using a custom key.
        /// </summary>
        /// <param name="encryptedData">The encrypted string.</param>
        /// <param name="key">The encryption key.</param>
        /// <returns>The decrypted string.</returns>
        string Decrypt(string encryptedData, string key);
    }
}
