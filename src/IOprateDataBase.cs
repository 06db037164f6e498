using System.Collections.Generic;

namespace COM.QuotationDataBase
{
    /// <summary>
    /// Operations on named LiteDB bases and their tables. Only the single-value DeleteData overload
    /// belongs to this contract, so callers going through it cannot use the list overload.
    /// </summary>
    public interface IOprateDataBase
    {
        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="basename"></param>
        void AddDateBase(string basename);

        /// <summary>
        /// 进入增加数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="baseName"></param>
        void AddTable<T>(string tableName, string baseName);

        /// <summary>
        /// Removes the whole base file. It does nothing when the name is empty or the file does not
        /// exist.
        /// </summary>
        void DeleteDateBase(string baseName);

        void DeleteTable(string baseName, string tableName);

        void InsertDataToTable<T>(T tarObject, string basename, string tablename);

        void InsertDataToTable<T>(List<T> list, string basename, string tablename);

        /// <summary>
        /// Returns an empty list instead of null when the base or table cannot be read.
        /// </summary>
        List<T> FindByTable<T>(string basename, string tablename);

        void DeleteData<T, V>(string propertyName, string baseName, string tableName, V value);

        /// <summary>
        /// 删除最近的数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseName"></param>
        /// <param name="tableName"></param>
        void DeleteLastData<T>(string baseName, string tableName);

        /// <summary>
        /// 重新设置数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="basename"></param>
        /// <param name="tablename"></param>
        void ResetDataToTable<T>(List<T> list, string basename, string tablename);

        /// <summary>
        /// 重新装载表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="baseName"></param>
        /// <param name="tableName"></param>
        void ReloadTable<T>(List<T> list, string baseName, string tableName);
    }
}
