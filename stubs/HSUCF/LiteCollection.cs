// Stand-in for the HSUCF framework (HSUCF.Cache): a table of a document-store file, kept by LiteDB 5.
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;

namespace HSUCF.Cache
{
    public class LiteCollection<T>
    {
        private readonly LiteDB.LiteDatabase db;
        private readonly string name;

        internal LiteCollection(LiteDB.LiteDatabase db, string name)
        {
            this.db = db;
            this.name = name;
        }

        public void Insert(T item)
        {
            db.GetCollection<T>(name).Insert(item);
        }

        public void Insert(List<T> list)
        {
            db.GetCollection<T>(name).Insert(list);
        }

        /// <summary>
        /// Every record, in the order of their ids.
        /// </summary>
        public IEnumerable<T> FindAll()
        {
            return db.GetCollection<T>(name).FindAll();
        }

        /// <summary>
        /// Tests the predicate once on each stored record, in the order FindAll() gives,
        /// then deletes the matching records by their id.
        /// </summary>
        public int Delete(Func<T, bool> predicate)
        {
            ILiteCollection<BsonDocument> docs = db.GetCollection(name);
            List<BsonValue> ids = docs.FindAll()
                .Where(doc => predicate(db.Mapper.ToObject<T>(doc)))
                .Select(doc => doc["_id"])
                .ToList();
            foreach (BsonValue id in ids)
            {
                docs.Delete(id);
            }
            return ids.Count;
        }
    }
}
