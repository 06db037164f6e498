// Stand-in for the HSUCF framework (HSUCF.Cache): a document-store file, kept by LiteDB 5.
using System;
using System.Collections.Generic;

namespace HSUCF.Cache
{
    public class LiteDatabase : IDisposable
    {
        private readonly LiteDB.LiteDatabase db;

        /// <summary>
        /// Tables dropped inside the open transaction; null when none is open.
        /// </summary>
        private List<string> dropped;

        public LiteDatabase(string fileName)
        {
            db = new LiteDB.LiteDatabase(fileName);
        }

        /// <summary>
        /// A table; as in LiteDB, it is written with its first record.
        /// </summary>
        public LiteCollection<T> GetCollection<T>(string name)
        {
            return new LiteCollection<T>(db, name);
        }

        /// <summary>
        /// Opens a transaction: Commit() keeps its writes, disposal without Commit() rolls them back.
        /// </summary>
        public LiteTransaction BeginTrans()
        {
            db.BeginTrans();
            dropped = new List<string>();
            return new LiteTransaction(this);
        }

        public bool CollectionExists(string name)
        {
            return db.CollectionExists(name);
        }

        /// <summary>
        /// Drops a table. LiteDB cannot drop inside a transaction, so there its records go now
        /// and the table itself goes at Commit() unless it was refilled.
        /// </summary>
        public void DropCollection(string name)
        {
            if (dropped == null)
            {
                db.DropCollection(name);
                return;
            }

            db.GetCollection(name).DeleteAll();
            dropped.Add(name);
        }

        internal void Commit()
        {
            db.Commit();
            List<string> names = dropped;
            dropped = null;
            foreach (string name in names)
            {
                if (db.GetCollection(name).Count() == 0)
                {
                    db.DropCollection(name);
                }
            }
        }

        internal void Rollback()
        {
            db.Rollback();
            dropped = null;
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }

    public class LiteTransaction : IDisposable
    {
        private readonly LiteDatabase database;
        private bool done;

        internal LiteTransaction(LiteDatabase database)
        {
            this.database = database;
        }

        public void Commit()
        {
            database.Commit();
            done = true;
        }

        public void Dispose()
        {
            if (!done)
            {
                database.Rollback();
            }
        }
    }
}
