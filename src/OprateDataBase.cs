/*
 * Exposes the database operations through one process-wide IOprateDataBase held in a static field.
 * The static constructor installs DBCommonAction, and each call to the public constructor replaces
 * that shared implementation for every OprateDataBase object and for the Instance property. Each
 * instance method forwards its arguments unchanged to whichever implementation is current at the
 * time of the call.
 */
using System.Collections.Generic;

namespace COM.QuotationDataBase
{
    public class OprateDataBase
    {
        /// <summary>
        /// Static, so every OprateDataBase object and the Instance property read this one field;
        /// the constructor's write to it is not synchronized with those reads.
        /// </summary>
        private static IOprateDataBase instance;

        /// <summary>
        /// 对象实例
        /// </summary>
        public static IOprateDataBase Instance
        {
            get
            {
                return OprateDataBase.instance;
            }
        }

        /// <summary>
        /// Constructing an object is how the implementation is swapped: new OprateDataBase(custom)
        /// redirects Instance and all existing objects to custom, and passing null makes later
        /// forwarded calls throw NullReferenceException.
        /// </summary>
        public OprateDataBase(IOprateDataBase opratedatabase)
        {
            OprateDataBase.instance = opratedatabase;
        }

        static OprateDataBase()
        {
            instance = new DBCommonAction();
        }

        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="basename"></param>
        public void AddDateBase(string basename)
        {
            instance.AddDateBase(basename);
        }

        /// <summary>
        /// 进入增加数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="baseName"></param>
        public void AddTable<T>(string tableName, string baseName)
        {
            instance.AddTable<T>(tableName, baseName);
        }

        public void DeleteDateBase(string baseName)
        {
            instance.DeleteDateBase(baseName);
        }

        public void DeleteTable(string baseName, string tableName)
        {
            instance.DeleteTable(baseName, tableName);
        }

        public void InsertDataToTable<T>(T tarObject, string basename, string tablename)
        {
            instance.InsertDataToTable<T>(tarObject, basename, tablename);
        }

        public void InsertDataToTable<T>(List<T> list, string basename, string tablename)
        {
            instance.InsertDataToTable<T>(list, basename, tablename);
        }

        public List<T> FindByTable<T>(string basename, string tablename)
        {
            return instance.FindByTable<T>(basename, tablename);
        }

        /// <summary>
        /// Only the single-value DeleteData is forwarded, since the list-valued overload in
        /// DBCommonAction is not part of IOprateDataBase.
        /// </summary>
        public void DeleteData<T, V>(string propertyName, string baseName, string tableName, V value)
        {
            instance.DeleteData<T, V>(propertyName, baseName, tableName, value);
        }

        /// <summary>
        /// 删除最近的数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseName"></param>
        /// <param name="tableName"></param>
        public void DeleteLastData<T>(string baseName, string tableName)
        {
            instance.DeleteLastData<T>(baseName, tableName);
        }

        /// <summary>
        /// 重新设置数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="basename"></param>
        /// <param name="tablename"></param>
        public void ResetDataToTable<T>(List<T> list, string basename, string tablename)
        {
            instance.ResetDataToTable<T>(list, basename, tablename);
        }

        /// <summary>
        /// 重新装载表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="baseName"></param>
        /// <param name="tableName"></param>
        public void ReloadTable<T>(List<T> list, string baseName, string tableName)
        {
            instance.ReloadTable<T>(list, baseName, tableName);
        }
    }
}
