/*
 * Turns objects into JSON and back with Newtonsoft.Json's default settings, and passes that text
 * through the IEncrypt it was given. Encrypt<T> serializes and then encrypts, and Decrypt<T>
 * decrypts and then deserializes. The string overloads hand JSON text to the encryptor unchanged.
 * The bool overloads choose between the plain path and the encrypted path. Text written with
 * isEncrypt true must be read back with it true, through an encryptor using the same key.
 */
using JalleVik.CoreSystems.Database.Encrypts;
using Newtonsoft.Json;

namespace JalleVik.CoreSystems.Database.Serializers
{
    /// <summary>
    /// JSON through Newtonsoft.Json; encrypted forms go through the encryptor it was given.
    /// </summary>
    public class JsonSerializer : ISerializer
    {
        private readonly IEncrypt encryptor;

        public JsonSerializer(IEncrypt encryptor)
        {
            this.encryptor = encryptor;
        }

        public string Serialize<T>(T dataBinding) => JsonConvert.SerializeObject(dataBinding);

        /// <summary>
        /// Inside this generic method the call binds to Encrypt&lt;T&gt;, so even a string value is
        /// JSON-encoded, with quotes, before encryption; Encrypt(string) skips that step.
        /// </summary>
        public string Serialize<T>(T dataBinding, bool isEncrypt) => isEncrypt ? this.Encrypt(dataBinding) : this.Serialize(dataBinding);

        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public T Deserialize<T>(string json, bool isEncrypt) => isEncrypt ? this.Decrypt<T>(json) : this.Deserialize<T>(json);

        public string Encrypt<T>(T dataBinding) => this.encryptor.Encrypt(this.Serialize(dataBinding));

        public string Encrypt<T>(T dataBinding, string key) => this.encryptor.Encrypt(this.Serialize(dataBinding), key);

        public string Encrypt(string json) => this.encryptor.Encrypt(json);

        public string Encrypt(string json, string key) => this.encryptor.Encrypt(json, key);

        public T Decrypt<T>(string encryptedData) => this.Deserialize<T>(this.encryptor.Decrypt(encryptedData));

        public T Decrypt<T>(string encryptedData, string key) => this.Deserialize<T>(this.encryptor.Decrypt(encryptedData, key));

        public string Decrypt(string encryptedData) => this.encryptor.Decrypt(encryptedData);

        public string Decrypt(string encryptedData, string key) => this.encryptor.Decrypt(encryptedData, key);
    }
}
