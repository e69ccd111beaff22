namespace JalleVik.CoreSystems.Database.Serializers
{
    /// <summary>
    /// The single-argument Serialize and Deserialize are documented as unencrypted. Deserialize
    /// must get the same isEncrypt flag that was passed when the string was serialized.
    /// Encrypt&lt;T&gt; and Decrypt&lt;T&gt; are a pair, as are the string Encrypt and Decrypt, and
    /// each pair must use the same key. Keyless overloads use the core's default key.
    /// </summary>
    public interface ISerializer
    {
        #region Serialization

        /// <summary>
        /// Serializes the specified object into a string using the default serializer without encryption.
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize.</typeparam>
        /// <param name="dataBinding">The object to serialize.</param>
        /// <returns>A string representation of the serialized object.</returns>
        string Serialize<T>(T dataBinding);

        /// <summary>
        /// Serializes the specified object into a string using the default serializer.
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize.</typeparam>
        /// <param name="dataBinding">The object to serialize.</param>
        /// <param name="isEncrypt">A flag indicating whether to encrypt the serialized data.</param>
        /// <returns>A string representation of the serialized object.</returns>
        string Serialize<T>(T dataBinding, bool isEncrypt);

        #endregion

        #region Deserialization

        /// <summary>
        /// Deserializes a JSON string into an object of the specified type using the default serializer without decryption.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="json">The JSON string to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        T Deserialize<T>(string json);

        /// <summary>
        /// Deserializes a JSON string into an object of the specified type using the default serializer.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="json">The JSON string to deserialize.</param>
        /// <param name="isEncrypt">A flag indicating whether the JSON string is encrypted.</param>
        /// <returns>The deserialized object.</returns>
        T Deserialize<T>(string json, bool isEncrypt);
        
        #endregion

        #region Encryption

        /// <summary>
        /// Encrypts an object into a string using the default encryptor and the core's default encryption key.
        /// </summary>
        /// <typeparam name="T">The type of the object to encrypt.</typeparam>
        /// <param name="dataBinding">The object to encrypt.</param>
        /// <returns>The encrypted string.</returns>
        string Encrypt<T>(T dataBinding);

        /// <summary>
        /// Encrypts an object into a string using the default encryptor and a provided encryption key.
        /// </summary>
        /// <typeparam name="T">The type of the object to encrypt.</typeparam>
        /// <param name="dataBinding">The object to encrypt.</param>
        /// <param name="key">The encryption key.</param>
        /// <returns>The encrypted string.</returns>
        string Encrypt<T>(T dataBinding, string key);

        /// <summary>
        /// Encrypts a string using the default encryptor and the core's default encryption key.
        /// </summary>
        /// <param name="json">The string to encrypt.</param>
        /// <returns>The encrypted string.</returns>
        string Encrypt(string json);

        /// <summary>
        /// Encrypts a string using the default encryptor and a provided encryption key.
        /// </summary>
        /// <param name="json">The string to encrypt.</param>
        /// <param name="key">The encryption key.</param>
        /// <returns>The encrypted string.</returns>
        string Encrypt(string json, string key);

        #endregion

        #region Decryption

        /// <summary>
        /// Decrypts string to <c>T</c> using the default encryptor and the core's default decryption key.
        /// </summary>
        /// <typeparam name="T">Type to cast after decryption.</typeparam>
        /// <param name="encryptedData">Encrypted string.</param>
        /// <returns>Decrypted object.</returns>
        T Decrypt<T>(string encryptedData);

        /// <summary>
        /// Decrypts string to <c>T</c> using the default encryptor and a provided decryption key.
        /// </summary>
        /// <typeparam name="T">Type to cast after decryption.</typeparam>
        /// <param name="encryptedData">Encrypted string.</param>
        /// <param name="key">Decryption key.</param>
        /// <returns>Decrypted object.</returns>
        T Decrypt<T>(string encryptedData, string key);

        /// <summary>
        /// Decrypts a string using the default encryptor and the core's default decryption key.
        /// </summary>
        /// <param name="encryptedData">Encrypted string.</param>
        /// <returns>Decrypted string.</returns>
        string Decrypt(string encryptedData);

        /// <summary>
        /// Decrypts a string using the default encryptor and a provided decryption key.
        /// </summary>
        /// <param name="encryptedData">Encrypted string.</param>
        /// <param name="key">Decryption key.</param>
        /// <returns>Decrypted string.</returns>
        string Decrypt(string encryptedData, string key);

        #endregion
    }
}
