using JalleVik.CoreSystems.Database.Encrypts;
using JalleVik.CoreSystems.Database.Serializers;

using Cysharp.Threading.Tasks;

namespace JalleVik.CoreSystems.Database.Services
{
    /// <summary>
    /// Init comes before any save, load or delete. Load with the same isEncrypt flag the data was
    /// saved with. The flagless Load overloads are documented to allow encryption by default. Only
    /// the delete methods take a file name. Save and load pick the file themselves.
    /// </summary>
    public interface ILocalDataService
    {
        /// <summary>
        /// Initializes the data service.
        /// </summary>
        void Init();

        #region Save

        #region Using Async

        /// <summary>
        /// Saves a serializable object to a file in the application's data directory with the specified serialization
        /// type and encryption type.
        /// </summary>
        /// <typeparam name="T">The type of the object to save.</typeparam>
        /// <param name="data">The object to save.</param>
        /// <param name="overwrite">Whether to overwrite an existing file with the same name.</param>
        UniTask SaveDataAsync<T>(T data, bool overwrite = false);

        /// <summary>
        /// Saves a serializable object to a file in the application's data directory with the specified serialization
        /// type and encryption type.
        /// </summary>
        /// <typeparam name="T">The type of the object to save.</typeparam>
        /// <param name="data">The object to save.</param>
        /// <param name="isEncrypt">Whether to encrypt the data before saving it.</param>
        /// <param name="overwrite">Whether to overwrite an existing file with the same name.</param>
        UniTask SaveDataAsync<T>(T data, bool isEncrypt, bool overwrite = false);

        #endregion

        #region Sync

        /// <summary>
        /// Saves a serializable object to a file in the application's data directory with the specified serialization
        /// type and encryption type.
        /// </summary>
        /// <typeparam name="T">The type of the object to save.</typeparam>
        /// <param name="data">The object to save.</param>
        /// <param name="overwrite">Whether to overwrite an existing file with the same name.</param>
        void SaveData<T>(T data, bool overwrite = false);

        /// <summary>
        /// Saves a serializable object to a file in the application's data directory with the specified serialization
        /// type and encryption type.
        /// </summary>
        /// <typeparam name="T">The type of the object to save.</typeparam>
        /// <param name="data">The object to save.</param>
        /// <param name="isEncrypt">Whether to encrypt the data before saving it.</param>
        /// <param name="overwrite">Whether to overwrite an existing file with the same name.</param>
        void SaveData<T>(T data, bool isEncrypt, bool overwrite = false);

        #endregion

        #endregion

        #region Load

        #region Using Async

        /// <summary>
        /// Loads a serializable object from a file in the application's data directory.
        /// Allows encryption by default.
        /// </summary>
        /// <typeparam name="T">The type of the object to load.</typeparam>
        /// <returns>The loaded object.</returns>
        UniTask<T> LoadDataAsync<T>();

        /// <summary>
        /// Loads a serializable object from a file in the application's data directory.
        /// </summary>
        /// <typeparam name="T">The type of the object to load.</typeparam>
        /// <param name="isEncrypt">Whether to decrypt the data before deserializing it.</param>
        /// <returns>The loaded object.</returns>
        UniTask<T> LoadDataAsync<T>(bool isEncrypt);

        #endregion

        #region Sync

        /// <summary>
        /// Loads a serializable object from a file in the application's data directory.
        /// Allows encryption by default.
        /// </summary>
        /// <typeparam name="T">The type of the object to load.</typeparam>
        /// <returns>The loaded object.</returns>
        T LoadData<T>();

        /// <summary>
        /// Loads a serializable object from a file in the application's data directory.
        /// </summary>
        /// <typeparam name="T">The type of the object to load.</typeparam>
        /// <param name="isEncrypt">Whether to decrypt the data before deserializing it.</param>
        /// <returns>The loaded object.</returns>
        T LoadData<T>(bool isEncrypt);

        #endregion

        #endregion

        #region Delete

        #region Using Async

        /// <summary>
        /// Deletes a serializable object from a file in the application's data directory.
        /// </summary>
        /// <typeparam name="T">The type of the object to delete.</typeparam>
        /// <param name="name">The name of the file containing the object.</param>
        UniTask DeleteDataAsync<T>(string name);

        /// <summary>
        /// Deletes all serializable objects of a specified type from files in the application's data directory.
        /// </summary>
        /// <typeparam name="T">The type of the objects to delete.</typeparam>
        UniTask DeleteDataAllAsync<T>();

        #endregion

        #region Sync

        /// <summary>
        /// Deletes a serializable object from a file in the application's data directory.
        /// </summary>
        /// <typeparam name="T">The type of the object to delete.</typeparam>
        /// <param name="name">The name of the file containing the object.</param>
        void DeleteData<T>(string name);

        /// <summary>
        /// Deletes all serializable objects of a specified type from files in the application's data directory.
        /// </summary>
        /// <typeparam name="T">The type of the objects to delete.</typeparam>
        void DeleteDataAll<T>();

        #endregion

        #endregion
    }
}
