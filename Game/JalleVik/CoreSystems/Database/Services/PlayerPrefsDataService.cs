/*
 * Stores values in Unity PlayerPrefs as strings keyed by the type's short name, with the same
 * serializer and encryptor setup as the file service. Every save and delete calls PlayerPrefs.Save
 * right away. Before Init and after OnRelease, saves and deletes do nothing and loads return
 * default. The async methods run the sync ones at once and return completed tasks.
 */
using JalleVik.CoreSystems.Database.Encrypts;
using JalleVik.CoreSystems.Database.Serializers;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.Database.Services
{
    public class PlayerPrefsDataService : ILocalDataService
    {
        private ISerializer serializer;
        private IEncrypt encryptor;
        public bool IsInitialized { get; private set; }

        public event Action OnInitialized = () => { };

        #region Abstract Methods
        /// <summary>
        /// There is no guard here: each call builds a new encryptor and serializer and raises
        /// OnInitialized again.
        /// </summary>
        public void Init()
        {
            encryptor = new HashingEncrypt();
            serializer = new JsonSerializer(encryptor);

            // Set before the event, so a subscriber can already save and load in its handler.
            IsInitialized = true;
            OnInitialized?.Invoke();
        }

        #region Delete
        /// <summary>
        /// The key is name, not the type name, so name "Slot1" removes the key "Slot1".
        /// </summary>
        public void DeleteData<T>(string name)
        {
            if (!IsInitialized) return;

            PlayerPrefs.DeleteKey(name);
            PlayerPrefs.Save();
        }

        public UniTask DeleteDataAsync<T>(string name)
        {
            DeleteData<T>(name);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Removes the key typeof(T).Name, the same key that LoadData&lt;T&gt; and
        /// SaveData&lt;T&gt; use.
        /// </summary>
        public void DeleteDataAll<T>()
        {
            if (!IsInitialized) return;

            PlayerPrefs.DeleteKey(typeof(T).Name);
            PlayerPrefs.Save();
        }

        public UniTask DeleteDataAllAsync<T>()
        {
            DeleteDataAll<T>();
            return UniTask.CompletedTask;
        }
        #endregion

        #region Load
        public T LoadData<T>()
        {
            if (!IsInitialized)
                return default;

            var json = PlayerPrefs.GetString(typeof(T).Name, string.Empty);
            // A missing key yields the empty default passed to GetString, which maps to default(T)
            // instead of being deserialized.
            if (string.IsNullOrEmpty(json))
                return default;

            return Deserialize<T>(json);
        }

        public UniTask<T> LoadDataAsync<T>() => UniTask.FromResult(LoadData<T>());

        /// <summary>
        /// The IsInitialized check runs first, so Decrypt is only reached once Init has set
        /// encryptor.
        /// </summary>
        public T LoadData<T>(bool isEncrypt)
        {
            if (!IsInitialized)
                return default;

            var json = PlayerPrefs.GetString(typeof(T).Name, string.Empty);
            if (string.IsNullOrEmpty(json))
                return default;

            if (isEncrypt)
                json = encryptor.Decrypt(json);

            return Deserialize<T>(json);
        }

        public UniTask<T> LoadDataAsync<T>(bool isEncrypt) => UniTask.FromResult(LoadData<T>(isEncrypt));
        #endregion

        #region Save
        /// <summary>
        /// Replaces any stored value under typeof(T).Name and flushes it with PlayerPrefs.Save.
        /// </summary>
        public void SaveData<T>(T data, bool overwrite = false)
        {
            if (!IsInitialized)
                return;

            var json = Serialize(data);
            PlayerPrefs.SetString(typeof(T).Name, json);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Runs the save synchronously; the returned task is already complete.
        /// </summary>
        public UniTask SaveDataAsync<T>(T data, bool overwrite = false)
        {
            SaveData(data, overwrite);
            return UniTask.CompletedTask;
        }

        public void SaveData<T>(T data, bool isEncrypt, bool overwrite = false)
        {
            if (!IsInitialized)
                return;

            var json = Serialize(data, isEncrypt);
            PlayerPrefs.SetString(typeof(T).Name, json);
            PlayerPrefs.Save();
        }

        public UniTask SaveDataAsync<T>(T data, bool isEncrypt, bool overwrite = false)
        {
            SaveData(data, isEncrypt, overwrite);
            return UniTask.CompletedTask;
        }
        #endregion

        public string Serialize<T>(T dataBinding) => IsInitialized ? serializer.Serialize(dataBinding) : string.Empty;

        public T Deserialize<T>(string json) => IsInitialized ? serializer.Deserialize<T>(json) : default;

        public string Serialize<T>(T dataBinding, bool isEncrypt) => IsInitialized ? serializer.Serialize(dataBinding, isEncrypt) : string.Empty;

        /// <summary>
        /// Leaves the service acting as uninitialized; a later Init rebuilds the serializer and
        /// encryptor.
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
