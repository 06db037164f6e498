/*
 * Stores and reads typed records in LiteDB files kept under Config\sys\DataBase, with one file per
 * base name, each holding named collections that the code calls tables. Callers fall into two
 * groups by path helper. Creating operations (AddDateBase, AddTable, both InsertDataToTable
 * overloads, ResetDataToTable, and ReloadTable when the file is missing) go through
 * InitDBFileByBaseName, which makes the folder so that opening LiteDB creates the file. Reading
 * and deleting operations go through GetBasePath and return early when the file is absent. Every
 * database method opens and disposes its own LiteDatabase, so no connection is shared between
 * calls, and most of them log exceptions through UcfContext.LogError instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using HSUCF.Cache;
using HSUCF.WPF.Core;

namespace COM.QuotationDataBase
{
    /// <summary>
    /// Default IOprateDataBase implementation; OprateDataBase installs it in its static
    /// constructor.
    /// </summary>
    class DBCommonAction : IOprateDataBase
    {
        /// <summary>
        /// 返回db文件
        /// </summary>
        /// <param name="basename"></param>
        /// <returns></returns>
        private string InitDBFileByBaseName(string basename)
        {
            // The paths are relative, so the folder is resolved against the process's current
            // working directory; creating it first lets the LiteDatabase constructor create the
            // .db file inside it.
            if (!Directory.Exists("Config\\sys\\DataBase"))
            {
                Directory.CreateDirectory("Config\\sys\\DataBase");
            }
            // For example, basename "Quote" gives "Config\\sys\\DataBase\\Quote.db".
            return "Config\\sys\\DataBase\\" + basename + ".db";
        }

        /// <summary>
        /// 获取文件地址
        /// </summary>
        /// <param name="basename"></param>
        /// <returns></returns>
        private string GetBasePath(string basename)
        {
            // Builds the same path as InitDBFileByBaseName but never creates anything; the empty
            // string means no such database exists, and every caller returns early on it.
            string tarName = "Config\\sys\\DataBase\\" + basename + ".db";
            if (Directory.Exists("Config\\sys\\DataBase"))
            {
                if (!File.Exists(tarName))
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }

            return tarName;
        }

        public void AddDateBase(string basename)
        {
            try
            {
                if (string.IsNullOrEmpty(basename))
                {
                    return;
                }

                // Opening and immediately disposing the database creates an empty file if none
                // exists yet; an existing file is left as it is.
                using (var db = new LiteDatabase(InitDBFileByBaseName(basename)))
                {
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        public void AddTable<T>(string tableName, string baseName)
        {
            try
            {
                if (string.IsNullOrEmpty(baseName))
                {
                    return;
                }

                if (string.IsNullOrEmpty(tableName))
                {
                    return;
                }

                using (LiteDatabase db = new LiteDatabase(InitDBFileByBaseName(baseName)))
                {
                    // The collection handle is fetched and discarded; no documents are written.
                    db.GetCollection<T>(tableName);
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        /// <summary>
        /// 删除文档
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool DeleteFile(string fileName)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(fileName);

                //文件不存在，中断操作
                if (!fileInfo.Exists)
                {
                    return true;
                }
                // Resetting the attributes to Normal clears read-only so that Delete does not fail
                // on such a file; a missing file counts as success, and any exception yields
                // false.
                fileInfo.Attributes = FileAttributes.Normal;
                fileInfo.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 删除数据库
        /// </summary>
        /// <param name="baseName"></param>
        public void DeleteDateBase(string baseName)
        {
            try
            {
                if (string.IsNullOrEmpty(baseName))
                {
                    return;
                }

                string basePath = GetBasePath(baseName);
                if (string.IsNullOrEmpty(basePath))
                {
                    return;
                }

                DeleteFile(basePath);
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        /// <summary>
        /// 重新装载表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="baseName"></param>
        /// <param name="tableName"></param>
        public void ReloadTable<T>(List<T> list, string baseName, string tableName)
        {
            try
            {
                if (string.IsNullOrEmpty(tableName))
                {
                    return;
                }

                // There are two paths. If the file is missing, a null list means there is nothing
                // to do; otherwise the file is created and the list is inserted in one
                // transaction. If the file exists, the old collection is dropped and the list is
                // inserted inside the same transaction.
                string basePath = GetBasePath(baseName);

                if (string.IsNullOrEmpty(basePath))
                {
                    if (list == null)
                    {
                        return;
                    }

                    basePath = InitDBFileByBaseName(baseName);

                    using (var db = new LiteDatabase(basePath))
                    {
                        using (var trans = db.BeginTrans())
                        {
                            db.GetCollection<T>(tableName).Insert(list);
                            trans.Commit();
                        }
                    }
                }
                else
                {
                    using (var db = new LiteDatabase(basePath))
                    {
                        using (var trans = db.BeginTrans())
                        {
                            if (db.CollectionExists(tableName))
                            {
                                db.DropCollection(tableName);
                            }

                            // With a null list the table ends up dropped, unlike ResetDataToTable,
                            // which leaves the table untouched when given null.
                            if (list == null)
                            {
                                trans.Commit();
                                return;
                            }
                            db.GetCollection<T>(tableName).Insert(list);
                            trans.Commit();

                        }
                    }
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        public void DeleteTable(string baseName, string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return;
            }

            string basePath = GetBasePath(baseName);

            if (string.IsNullOrEmpty(basePath))
            {
                return;
            }

            // Only the drop is inside the try, so failures in GetBasePath, opening the file or
            // starting the transaction reach the caller; a failed drop is logged and the
            // transaction is still committed.
            using (var db = new LiteDatabase(basePath))
            {
                using (var trans = db.BeginTrans())
                {
                    try
                    {
                        if (db.CollectionExists(tableName))
                            db.DropCollection(tableName);
                    }
                    catch (Exception er)
                    {
                        UcfContext.LogError(er.ToString());
                    }

                    trans.Commit();
                }
            }
        }

        public void DeleteData<T, V>(string propertyName, string baseName, string tableName, V value)
        {
            try
            {
                if (string.IsNullOrEmpty(tableName))
                {
                    return;
                }

                string basePath = GetBasePath(baseName);

                if (string.IsNullOrEmpty(basePath))
                {
                    return;
                }

                using (var db = new LiteDatabase(basePath))
                {
                    using (var trans = db.BeginTrans())
                    {

                        var collection = db.GetCollection<T>(tableName);

                        // All documents are loaded only to read the runtime type of the first one,
                        // which supplies the property looked up by name; an empty table deletes
                        // nothing.
                        List<T> alldata = collection.FindAll().ToList();

                        if (alldata != null && alldata.Count > 0)
                        {
                            Type tarType = alldata[0].GetType();

                            PropertyInfo pinfo = tarType.GetProperty(propertyName);
                            // object.Equals compares the boxed values, so a null property matches
                            // only a null value, and an int 5 matches V = 5 but not a long 5L.
                            collection.Delete(x => Equals(pinfo.GetValue(x, null), value));
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        public void DeleteData<T, V>(string propertyName, string baseName, string tableName, List<V> listPValue)
        {
            try
            {
                if (string.IsNullOrEmpty(tableName))
                {
                    return;
                }

                string basePath = GetBasePath(baseName);

                if (string.IsNullOrEmpty(basePath))
                {
                    return;
                }

                // Unlike the single-value overload, no transaction is opened here, so each Delete
                // in the loop stands alone; a null listPValue throws inside the loop only when the
                // table has documents, and that exception is logged.
                using (var db = new LiteDatabase(basePath))
                {
                    var collection = db.GetCollection<T>(tableName);

                    List<T> alldata = collection.FindAll().ToList();

                    if (alldata != null && alldata.Count > 0)
                    {
                        Type tarType = alldata[0].GetType();

                        PropertyInfo pinfo = tarType.GetProperty(propertyName);
                        foreach (var item in listPValue)
                        {
                            collection.Delete(x => Equals(pinfo.GetValue(x, null), item));
                        }
                    }
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        /// <summary>
        /// 删除最近数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseName"></param>
        /// <param name="tableName"></param>
        public void DeleteLastData<T>(string baseName, string tableName)
        {
            try
            {
                if (string.IsNullOrEmpty(tableName))
                {
                    return;
                }

                string basePath = GetBasePath(baseName);

                if (string.IsNullOrEmpty(basePath))
                {
                    return;
                }

                using (var db = new LiteDatabase(basePath))
                {
                    using (var trans = db.BeginTrans())
                    {
                        var collection = db.GetCollection<T>(tableName);

                        List<T> alldata = collection.FindAll().ToList();

                        if (alldata.Count > 0)
                        {
                            int index = 0;
                            // The counter rises once per evaluation of the predicate, so the
                            // predicate is true only when the counter reaches the count read by
                            // FindAll; with 3 documents, only the third one evaluated matches.
                            collection.Delete(x => ++index == alldata.Count);
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        public void InsertDataToTable<T>(T tarObject, string basename, string tablename)
        {
            try
            {
                if (tarObject == null)
                {
                    return;
                }

                // There is no transaction and no table-name check; the file is created if missing
                // before the single object is inserted.
                using (var db = new LiteDatabase(InitDBFileByBaseName(basename)))
                {
                    LiteCollection<T> col = db.GetCollection<T>(tablename);
                    col.Insert(tarObject);

                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        public void InsertDataToTable<T>(List<T> list, string basename, string tablename)
        {
            try
            {
                if (list == null)
                {
                    return;
                }

                // An empty list still creates the file; the whole list is inserted under one
                // commit.
                using (var db = new LiteDatabase(InitDBFileByBaseName(basename)))
                {
                    using (var trans = db.BeginTrans())
                    {
                        LiteCollection<T> col = db.GetCollection<T>(tablename);
                        col.Insert(list);
                        trans.Commit();
                    }
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        /// <summary>
        /// Replaces the table contents like ReloadTable, but without a transaction and always
        /// through InitDBFileByBaseName, so a missing file is created; a null list returns before
        /// anything is opened, leaving the old table intact.
        /// </summary>
        public void ResetDataToTable<T>(List<T> list, string basename, string tablename)
        {
            try
            {
                if (list == null)
                {
                    return;
                }

                using (var db = new LiteDatabase(InitDBFileByBaseName(basename)))
                {
                    if (db.CollectionExists(tablename))
                    {
                        db.DropCollection(tablename);
                    }
                    db.GetCollection<T>(tablename).Insert(list);
                }
            }
            catch (Exception er)
            {
                UcfContext.LogError(er.ToString());
            }
        }

        public List<T> FindByTable<T>(string basename, string tablename)
        {
            List<T> res;

            string basePath = GetBasePath(basename);

            // A missing file yields an empty list without creating the file.
            if (string.IsNullOrEmpty(basePath))
            {
                return new List<T>();
            }

            using (var db = new LiteDatabase(basePath))
            {
                var collection = db.GetCollection<T>(tablename);
                // Only the read is guarded: a read error returns an empty list without logging,
                // while errors raised when opening the file propagate to the caller.
                try
                {
                    res = collection.FindAll().ToList();
                }
                catch
                {
                    res = new List<T>();
                }
            }
            return res;
        }

        /// <summary>
        /// Copies the sequence into chunks of 500 on separate tasks and prints the timings to the
        /// console; for example, 1201 items give j = ceil(2.402) = 3 tasks, with the last one
        /// covering indices 1000 to 1200.
        /// </summary>
        public void Power1<T>(IEnumerable<T> dfgg)
        {
            List<T> listall = new List<T>();
            var il = dfgg.AsParallel().ToList();
            // The first timing covers only dfgg.Count(); the stopwatch is then restarted for the
            // chunked copy.
            System.Diagnostics.Stopwatch sp = new System.Diagnostics.Stopwatch();
            sp.Start();
          int icount=  dfgg.Count();
          sp.Stop();
          Console.WriteLine("{0}", sp.ElapsedMilliseconds);
          sp.Restart();
            int j = Convert.ToInt32(Math.Ceiling(icount / 500.0));
            Task<List<T>>[] tasks = new Task<List<T>>[j];
            for (int i = 0; i < j; i++)
            {
                tasks[i] = Task<List<T>>.Factory.StartNew(
                    a =>
                    {
                        int a1 = (int)a;

                        List<T> listres = new List<T>();
                        for (int k = 0; k < 500; k++)
                        {
                            // The index of item k in chunk a1 is k + 500 * a1; the break stops the
                            // final, shorter chunk at icount.
                            if ((k + 500 * a1) >= icount)
                            {
                                break;
                            }
                            T tar = dfgg.ElementAt(k + 500 * a1);
                            listres.Add(tar);
                        }
                        return listres;
                    }, i);
            }

            // The continuation appends chunk results in task-array order, so listall keeps the
            // source order; Power1 returns without waiting for it, and the second timing is
            // printed when the continuation runs.
            Task.Factory.ContinueWhenAll(
                tasks,
                tasksdf =>
                {
                    foreach (Task<List<T>> task in tasksdf)
                    {
                        listall.AddRange(task.Result);
                    }
                    sp.Stop();
                    Console.WriteLine("{0}", sp.ElapsedMilliseconds);
                });
        }
    }
}
