using JalleVik.CoreSystems.Database.Encrypts;
using JalleVik.CoreSystems.Database.Serializers;

using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace JalleVik.CoreSystems.Database.Services
{
    /// <summary>
    /// LoadOneAsync is documented to return null on failure instead of throwing, so check its
    /// result. Assets stay loaded until ReleaseAll.
    /// </summary>
    public interface IAddressableLoadService<T> where T : ScriptableObject
    {

        /// <summary>
        /// Tải tất cả asset có nhãn không đồng bộ.
        /// </summary>
        /// <returns>Task trả về danh sách các asset kiểu T.</returns>
        UniTask<IList<T>> LoadAllAsync();

        /// <summary>
        /// Trải về một asset theo key (address) không đồng bộ.
        /// </summary>
        /// <param name="key">Address/key của asset.</param>
        /// <returns>Task trả về asset kiểu T nếu thành công, hoặc null nếu thất bại.</returns>
        UniTask<T> LoadOneAsync(string key);

        /// <summary>
        /// Giải phóng tất cả asset đã load.
        /// </summary>
        void ReleaseAll();
    }

}
