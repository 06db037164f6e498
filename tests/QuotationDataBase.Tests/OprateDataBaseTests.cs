/*
 * Runs each public call of the quotation store against real database files and reads the results
 * back through FindByTable, or through LiteDB directly in one case. Each test starts in an emptied
 * work folder that is made the current directory, so the store's relative file paths land there.
 * Error-path tests capture what is written to standard error and check that the stored records did
 * not change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace COM.QuotationDataBase.Tests
{
    public class Quote
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Every call of the library through OprateDataBase.Instance, in a clean working folder for each test.
    /// </summary>
    public class OprateDataBaseTests
    {
        private readonly IOprateDataBase db = OprateDataBase.Instance;

        /// <summary>
        /// Deletes the folder and its contents before recreating it, so no files from an earlier
        /// test or run remain; the current directory is process-wide, and the relative paths below
        /// depend on it.
        /// </summary>
        public OprateDataBaseTests()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "work");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.SetCurrentDirectory(Directory.CreateDirectory(folder).FullName);
        }

        /// <summary>
        /// The file a base name should map to, relative to the current directory; for "newbase" it
        /// is Config\sys\DataBase\newbase.db.
        /// </summary>
        private static string DbFile(string baseName)
        {
            return "Config\\sys\\DataBase\\" + baseName + ".db";
        }

        /// <summary>
        /// Builds one record per name, in the given order, each with Id left at 0.
        /// </summary>
        private static List<Quote> Quotes(params string[] names)
        {
            return names.Select(n => new Quote { Name = n }).ToList();
        }

        private string[] Names(string baseName, string tableName)
        {
            return db.FindByTable<Quote>(baseName, tableName).Select(q => q.Name).ToArray();
        }

        /// <summary>
        /// Runs the action and gives what it wrote to the error log.
        /// </summary>
        private static string ErrorLog(Action action)
        {
            // Console.Error is swapped for a string buffer and restored in finally, so later
            // output still reaches the real stream; an exception from the action is not caught and
            // fails the test.
            TextWriter before = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(before);
            }
            return log.ToString();
        }

        [Fact]
        public void AddDateBase_CreatesTheFile()
        {
            db.AddDateBase("newbase");
            Assert.True(File.Exists(DbFile("newbase")));
        }

        [Fact]
        public void AddTable_CreatesTheBaseWithAnEmptyTable()
        {
            db.AddTable<Quote>("quotes", "tablebase");
            Assert.True(File.Exists(DbFile("tablebase")));
            Assert.Empty(Names("tablebase", "quotes"));
        }

        [Fact]
        public void InsertDataToTable_OneRecordReadsBack()
        {
            db.InsertDataToTable(new Quote { Name = "a" }, "insertone", "quotes");
            Assert.Equal(new[] { "a" }, Names("insertone", "quotes"));
        }

        [Fact]
        public void InsertDataToTable_ListReadsBackInOrder()
        {
            db.InsertDataToTable(Quotes("a", "b", "c"), "insertlist", "quotes");
            Assert.Equal(new[] { "a", "b", "c" }, Names("insertlist", "quotes"));
        }

        [Fact]
        public void FindByTable_GivesOnlyThatTableInInsertionOrder()
        {
            db.InsertDataToTable(new Quote { Name = "b" }, "findbase", "quotes");
            db.InsertDataToTable(new Quote { Name = "x" }, "findbase", "others");
            db.InsertDataToTable(new Quote { Name = "a" }, "findbase", "quotes");
            // The record in "others" is left out, and "b" comes before "a" because it was written
            // first.
            Assert.Equal(new[] { "b", "a" }, Names("findbase", "quotes"));
        }

        [Fact]
        public void DeleteData_RemovesTheRecordsWithThatValue()
        {
            db.InsertDataToTable(Quotes("a", null, "b", "a"), "deletebase", "quotes");
            db.DeleteData<Quote, string>("Name", "deletebase", "quotes", "a");
            // Both records named "a" are removed, while the record with a null name stays and the
            // remaining order is kept.
            Assert.Equal(new[] { null, "b" }, Names("deletebase", "quotes"));
        }

        [Fact]
        public void DeleteLastData_RemovesTheLatestRecord()
        {
            db.InsertDataToTable(Quotes("a", "b", "c"), "lastbase", "quotes");
            db.DeleteLastData<Quote>("lastbase", "quotes");
            // The latest record is the last one written, here "c".
            Assert.Equal(new[] { "a", "b" }, Names("lastbase", "quotes"));
        }

        [Fact]
        public void ResetDataToTable_LeavesJustTheList()
        {
            db.InsertDataToTable(Quotes("a", "b"), "resetbase", "quotes");
            db.ResetDataToTable(Quotes("c"), "resetbase", "quotes");
            Assert.Equal(new[] { "c" }, Names("resetbase", "quotes"));
        }

        [Fact]
        public void ReloadTable_LeavesJustTheListAndCreatesAMissingBase()
        {
            db.InsertDataToTable(Quotes("a", "b"), "reloadbase", "quotes");
            db.ReloadTable(Quotes("c", "d"), "reloadbase", "quotes");
            Assert.Equal(new[] { "c", "d" }, Names("reloadbase", "quotes"));
            // A null list empties the table, unlike ResetDataToTable with null, which leaves the
            // table unchanged.
            db.ReloadTable((List<Quote>)null, "reloadbase", "quotes");
            Assert.Empty(Names("reloadbase", "quotes"));

            // The base reloadnew does not exist yet, so this call must create it before filling
            // it.
            db.ReloadTable(Quotes("e"), "reloadnew", "quotes");
            Assert.Equal(new[] { "e" }, Names("reloadnew", "quotes"));
        }

        [Fact]
        public void DeleteTable_RemovesItsRecordsAndItsName()
        {
            db.InsertDataToTable(Quotes("a"), "droptable", "quotes");
            db.DeleteTable("droptable", "quotes");
            Assert.Empty(Names("droptable", "quotes"));
            // Names would read empty whether the table was dropped or only cleared, so the file is
            // opened with LiteDB to check that the collection name itself is gone.
            using (var file = new LiteDB.LiteDatabase(DbFile("droptable")))
            {
                Assert.DoesNotContain("quotes", file.GetCollectionNames());
            }
        }

        [Fact]
        public void DeleteDateBase_RemovesTheFile()
        {
            db.AddDateBase("dropbase");
            db.DeleteDateBase("dropbase");
            Assert.False(File.Exists(DbFile("dropbase")));
        }

        [Fact]
        public void EmptyNamesAndNullRecords_ChangeNothing()
        {
            // Empty base or table names and null records are expected to be ignored without
            // throwing.
            db.AddDateBase("");
            db.AddTable<Quote>("", "emptytable");
            db.ReloadTable(Quotes("a"), "emptyreload", "");
            db.InsertDataToTable((Quote)null, "nullitem", "quotes");
            db.InsertDataToTable((List<Quote>)null, "nulllist", "quotes");
            Assert.Empty(Directory.GetFiles("."));

            // With a filled base, a null reset and an empty table name given to DeleteLastData
            // must leave both records in place.
            db.InsertDataToTable(Quotes("a", "b"), "nullbase", "quotes");
            db.ResetDataToTable((List<Quote>)null, "nullbase", "quotes");
            db.DeleteLastData<Quote>("nullbase", "");
            Assert.Equal(new[] { "a", "b" }, Names("nullbase", "quotes"));
        }

        [Fact]
        public void MissingBase_ReadsEmptyAndIsNotCreated()
        {
            // Reading from, dropping a table of, and deleting a base that was never made must
            // neither fail nor create its file.
            Assert.Empty(Names("missing", "quotes"));
            db.DeleteTable("missing", "quotes");
            db.DeleteDateBase("missing");
            Assert.False(File.Exists(DbFile("missing")));
        }

        [Fact]
        public void DeleteData_UnknownPropertyIsLoggedAndChangesNothing()
        {
            db.InsertDataToTable(Quotes("a", "b"), "unknownbase", "quotes");
            // Nope is not a property of Quote; the call must log rather than throw, because an
            // exception would escape ErrorLog and fail the test.
            string log = ErrorLog(() => db.DeleteData<Quote, string>("Nope", "unknownbase", "quotes", "a"));
            Assert.NotEmpty(log);
            Assert.Equal(new[] { "a", "b" }, Names("unknownbase", "quotes"));
        }

        [Fact]
        public void FailingWrite_IsLoggedAndRolledBack()
        {
            // Both records carry Id 7, which LiteDB maps to the document id, so the second insert
            // fails on a duplicate key.
            var twins = new List<Quote> { new Quote { Id = 7, Name = "x" }, new Quote { Id = 7, Name = "y" } };
            string log = ErrorLog(() => db.InsertDataToTable(twins, "failbase", "quotes"));
            Assert.NotEmpty(log);
            // Not even the first record is left, so a failed list write leaves the table as it
            // was.
            Assert.Empty(Names("failbase", "quotes"));

            db.InsertDataToTable(Quotes("a", "b"), "failbase", "quotes");
            // The reload with the same twins fails, and the earlier "a" and "b" survive, so
            // clearing the table is undone along with the failed insert.
            ErrorLog(() => db.ReloadTable(twins, "failbase", "quotes"));
            Assert.Equal(new[] { "a", "b" }, Names("failbase", "quotes"));
        }
    }
}
