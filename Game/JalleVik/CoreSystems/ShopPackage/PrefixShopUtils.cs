using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class PrefixShopUtils
    {
        // Dictionary lưu trữ prefix và manager type tương ứng
        private static Dictionary<string, IShopData> prefixManagerDict = new();
        /// <summary>
        /// Returns the live shared dictionary, so changes made through it affect every lookup.
        /// </summary>
        public static Dictionary<string, IShopData> PrefixManagerDict { get { return prefixManagerDict; } }

        // Hàm để đăng ký prefix và manager type
        public static void Register(string prefix, IShopData manager)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return;
            }
            // Registering a prefix again replaces the previous manager. Empty or null prefixes are
            // ignored.
            prefixManagerDict[prefix] = manager;
        }
        public static void Unregister(string prefix)
        {
            if (string.IsNullOrEmpty(prefix)) return;
            if (prefixManagerDict.ContainsKey(prefix))
            {
                prefixManagerDict.Remove(prefix);
            }
        }
        // Phương thức để lấy prefix của một packageId (trước dấu "_")
        public static string GetPrefix(string packageId)
        {
            // Splits at the first underscore and keeps it: "gem_100" gives "gem_". A prefix looked
            // up with this result must include the trailing underscore.
            if (string.IsNullOrEmpty(packageId))
            {
                return string.Empty;
            }

            // Tìm dấu "_"
            int index = packageId.IndexOf('_');

            if (index == -1)
            {
                return string.Empty; // Không có prefix nếu chuỗi không có dấu "_"
            }

            // Trả về phần trước dấu "_" và cả dấu "_"
            return packageId.Substring(0, index + 1);
        }
        public static string GetSuffix(string itemName)
        {
            // Uses the last underscore, unlike GetPrefix: "skin_red_01" gives "01", and "skin_"
            // gives an empty string.
            if (string.IsNullOrEmpty(itemName))
            {
                return string.Empty;
            }

            // Tìm vị trí của dấu gạch dưới cuối cùng
            int index = itemName.LastIndexOf('_');

            if (index == -1 || index == itemName.Length - 1)
            {
                // Nếu không có dấu gạch dưới hoặc dấu gạch dưới ở cuối chuỗi, trả về chuỗi rỗng
                return string.Empty;
            }

            // Lấy phần sau dấu gạch dưới
            return itemName.Substring(index + 1);
        }
        // Phương thức để xóa prefix khỏi packageId
        public static string RemovePrefix(string packageId)
        {
            // Also splits at the first underscore but drops it: "gem_100" gives "100", and "a_b_c"
            // gives "b_c". With no underscore the id comes back unchanged.
            if (string.IsNullOrEmpty(packageId))
            {
                return string.Empty;
            }

            // Tìm dấu "_"
            int index = packageId.IndexOf('_');
            if (index == -1)
            {
                return packageId;
            }
            // Trả về phần sau dấu "_"
            return packageId.Substring(index + 1);
        }
        public static string RemoveSuffix(string itemName)
        {
            // Splits at the last underscore: "skin_red_01" gives "skin_red", and "skin_" gives
            // "skin".
            if (string.IsNullOrEmpty(itemName))
            {
                return string.Empty;
            }

            // Tìm vị trí của dấu gạch dưới cuối cùng
            int index = itemName.LastIndexOf('_');

            if (index == -1)
            {
                // Nếu không có dấu gạch dưới, trả về chuỗi ban đầu
                return itemName;
            }

            // Trả về phần chuỗi trước dấu gạch dưới
            return itemName.Substring(0, index);
        }
        // Phương thức để lấy tất cả các prefix và managerType
        public static Dictionary<string, IShopData> GetAllManagerTypes()
        {
            // Same live instance as PrefixManagerDict, not a copy.
            return prefixManagerDict;
        }

        // Lấy manager type theo prefix
        public static IShopData GetManagerTypeByPrefix(string prefix)
        {
            // A null prefix throws ArgumentNullException from TryGetValue; an unknown one returns
            // null.
            return prefixManagerDict.TryGetValue(prefix, out var value) ? value : null;
        }

        // Xóa tất cả các prefix và managerType
        public static void ReleaseAllManagerTypes()
        {
            prefixManagerDict.Clear();
        }
    }
}
