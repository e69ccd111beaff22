/*
 * Stores values as one text file per type under Application.persistentDataPath, turning objects
 * into text through a serializer built around an encryptor. Init must run before saving, deleting
 * or deserializing. Until then, and again after OnRelease, saves and deletes do nothing and loads
 * return default. Each sync method has an async twin: the delete twins run synchronously and
 * return a completed task, while load and save use the file API's async read and write. Files are
 * named from the type's short name, so T = PlayerData maps to
 * <persistentDataPath>/PlayerData.json.
 */
using JalleVik.CoreSystems.Database.Encrypts;
using JalleVik.CoreSystems.Database.Serializers;
using Cysharp.Threading.Tasks;
using System;
using System.IO;
using UnityEngine;

namespace JalleVik.CoreSystems.Database.Services
{
    public class FileDataService : ILocalDataService
    {
        /// <summary>
        /// Set only by Init and cleared by OnRelease; Serialize and Deserialize check IsInitialized
        /// before using it.
        /// </summary>
        private ISerializer serializer;
        /// <summary>
        /// Used directly by the isEncrypt load overloads to decrypt the file text before it is
        /// deserialized.
        /// </summary>
        private IEncrypt encryptor;
        public bool IsInitialized { get; private set; }

        public event Action OnInitialized = () => { };

        #region Abstract Methods
        public void Init()
        {
            // A second Init keeps the existing serializer and does not raise OnInitialized again.
            if (IsInitialized) return;

            encryptor = new HashingEncrypt();
            serializer = new JsonSerializer(encryptor);

            // Set before the event, so a subscriber can already save and load in its handler.
            IsInitialized = true;
            OnInitialized?.Invoke();
        }

        #region Delete
        /// <summary>
        /// The file name comes from name, not from T: name "Slot1" deletes
        /// &lt;persistentDataPath&gt;/Slot1.json, and a missing file is skipped.
        /// </summary>
        public void DeleteData<T>(string name)
        {
            if (!IsInitialized) return;

            var path = Application.persistentDataPath + "/" + name + ".json";
            if (File.Exists(path))
                File.Delete(path);
        }

        public UniTask DeleteDataAsync<T>(string name)
        {
            DeleteData<T>(name);
            return UniTask.CompletedTask;
        }

        public void DeleteDataAll<T>()
        {
            if (!IsInitialized) return;

            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (File.Exists(path))
                File.Delete(path);
        }

        public UniTask DeleteDataAllAsync<T>()
        {
            DeleteDataAll<T>();
            return UniTask.CompletedTask;
        }

        #endregion

        #region Load
        /// <summary>
        /// There is no IsInitialized check here, so a file can be read before Init, but Deserialize
        /// then returns default.
        /// </summary>
        public T LoadData<T>()
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!File.Exists(path))
                return default;

            var json = File.ReadAllText(path);

            return Deserialize<T>(json);
        }

        public async UniTask<T> LoadDataAsync<T>()
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!File.Exists(path))
                return default;

            var json = await File.ReadAllTextAsync(path);

            return Deserialize<T>(json);
        }

        /// <summary>
        /// With isEncrypt true this needs Init to have run, since encryptor is null until then and
        /// Decrypt is called on it directly.
        /// </summary>
        public T LoadData<T>(bool isEncrypt)
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!File.Exists(path))
                return default;

            var json = File.ReadAllText(path);
            if (isEncrypt)
                json = encryptor.Decrypt(json);

            return Deserialize<T>(json);
        }

        public async UniTask<T> LoadDataAsync<T>(bool isEncrypt)
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!File.Exists(path))
                return default;

            var json = await File.ReadAllTextAsync(path);

            if (isEncrypt)
                json = encryptor.Decrypt(json);

            return Deserialize<T>(json);
        }
        #endregion

        #region Save
        /// <summary>
        /// With overwrite false an existing file is kept: a first save writes PlayerData.json, and
        /// a second save with the default flag returns without writing.
        /// </summary>
        public void SaveData<T>(T data, bool overwrite = false)
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!IsInitialized || (!overwrite && File.Exists(path)))
                return;

            File.WriteAllText(path, Serialize(data));
        }

        public async UniTask SaveDataAsync<T>(T data, bool overwrite = false)
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!IsInitialized || (!overwrite && File.Exists(path)))
                return;

            await File.WriteAllTextAsync(path, Serialize(data));
        }

        /// <summary>
        /// Same Init and existing-file rules as the overload without isEncrypt; the flag only goes
        /// to the serializer's Serialize overload.
        /// </summary>
        public void SaveData<T>(T data, bool isEncrypt, bool overwrite = false)
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!IsInitialized || (!overwrite && File.Exists(path)))
                return;

            File.WriteAllText(path, Serialize(data, isEncrypt));
        }

        public async UniTask SaveDataAsync<T>(T data, bool isEncrypt, bool overwrite = false)
        {
            var path = Application.persistentDataPath + "/" + typeof(T).Name + ".json";
            if (!IsInitialized || (!overwrite && File.Exists(path)))
                return;

            await File.WriteAllTextAsync(path, Serialize(data, isEncrypt));
        }
        #endregion

        public string Serialize<T>(T dataBinding) => IsInitialized ? serializer.Serialize(dataBinding) : string.Empty;

        public string Serialize<T>(T dataBinding, bool isEncrypt) => IsInitialized ? serializer.Serialize(dataBinding, isEncrypt) : string.Empty;

        /// <summary>
        /// Returns default before Init, which is what the Load methods return when the service is
        /// not initialized.
        /// </summary>
        public T Deserialize<T>(string json) => IsInitialized ? serializer.Deserialize<T>(json) : default;

        /// <summary>
        /// After this, Init can run again because IsInitialized is false. Earlier OnInitialized
        /// subscribers are dropped, and Init's null-conditional invoke handles the null event.
        /// </summary>
        public void OnRelease()
        {
            IsInitialized = false;
            OnInitialized = null;
            serializer = null;
            encryptor = null;
        }
        #endregion
    }
}
