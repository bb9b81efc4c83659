// Example: makes a small catalogue from the stand-in schema, builds its search table and queries
// it, as a caller of SearchTableManager does.
namespace SearchTableWorks.Example {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Dial.Data.OleDatabases;

    public static class Program {

        public static void Main() {
            // A folder left by an earlier run is deleted with all its contents, so each run starts
            // from a freshly made catalogue.
            string folder = Path.Combine(Path.GetTempPath(), "SearchTableWorks.Example");
            if (Directory.Exists(folder)) {
                Directory.Delete(folder, true);
            }

            Directory.CreateDirectory(folder);
            string dbPath = Path.Combine(folder, "Catalogue.db");
            MakeCatalogue(dbPath);

            // The same part and category pairs go to both the build and the pivot query below.
            List<KeyValuePair<ProductParts, SearchCategories>> infos = new List<KeyValuePair<ProductParts, SearchCategories>> {
                new KeyValuePair<ProductParts, SearchCategories>(ProductParts.Article, SearchCategories.Name),
                new KeyValuePair<ProductParts, SearchCategories>(ProductParts.Article, SearchCategories.Number),
                new KeyValuePair<ProductParts, SearchCategories>(ProductParts.Article, SearchCategories.LDC),
                new KeyValuePair<ProductParts, SearchCategories>(ProductParts.Lamp, SearchCategories.Flux)
            };

            using (SearchTableManager manager = new SearchTableManager(dbPath, string.Empty)) {
                ManualResetEvent finished = new ManualResetEvent(false);
                // Both handlers are attached before the build starts, so none of its events is
                // raised without them.
                manager.OnProgressChanged += (sender, e) => Console.WriteLine("Progress: {0}%", e.ProgressPercentage);
                manager.OnFinished += (sender, e) => {
                    Console.WriteLine("Built: {0}", e.Result);
                    finished.Set();
                };

                manager.BuildSearchTableInDb(new[] { 0, 1031 }, infos, true, false);
                // Main blocks until the OnFinished handler sets the event; if OnFinished is never
                // raised, this waits forever.
                finished.WaitOne();
                // Errors may be null, and then the empty list makes this loop run zero times.
                foreach (EntryError error in manager.Errors ?? new List<EntryError>()) {
                    Console.WriteLine("Error: article {0} ({1}) {2}/{3}: {4}", error.ArticleNodeId, error.InternalIdentifier, error.Part, error.Category, error.Message);
                }

                DataTable pivot;
                Console.WriteLine("Article infos in 1031: {0}", manager.GetArticleInfoTable(1031, out pivot, null, false, infos, "ArticleNodeId"));
                Console.WriteLine(string.Join(" | ", pivot.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));
                foreach (DataRow row in pivot.Rows) {
                    // Convert.ToString turns a DBNull cell into an empty text, so empty cells
                    // print as nothing between the bars.
                    Console.WriteLine(string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
                }

                List<int> ids;
                // Only the language, part, category and value carry meaning here; two of the three
                // luminaires, ids 100 and 120, have this 1031 name.
                SearchTableEntry name = new SearchTableEntry(0, 1031, ProductParts.Article, SearchCategories.Name, "Deckenleuchte", 0);
                manager.GetArticleNodeIdList(1031, name, out ids);
                Console.WriteLine("Articles named Deckenleuchte: {0}", string.Join(", ", ids));
            }
        }

        /// <summary>
        /// Makes the catalogue: three luminaires with a name and a number in languages 0 and 1031,
        /// each with a lamp and a light emitting surface with its LDC.
        /// </summary>
        private static void MakeCatalogue(string dbPath) {
            // The empty file is needed because the access layer's open returns no connection for a
            // missing path, and SQLite treats an empty file as an empty database.
            System.IO.File.WriteAllBytes(dbPath, new byte[0]);
            OleDatabaseAccess db = new OleDatabaseAccess(dbPath, string.Empty);
            db.OpenDBConnection();
            // The schema script is read from the program's folder and run as one command without
            // parameters.
            db.ExecuteDBNonQuery(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Catalogue.sql")), null, false);
            string[][] names = {
                new[] { "Ceiling light", "Deckenleuchte" },
                new[] { "Wall light", "Wandleuchte" },
                new[] { "Ceiling light", "Deckenleuchte" }
            };
            for (int i = 0; i < names.Length; i++) {
                // The ids step by ten because each luminaire also uses id + 1 to id + 5; for
                // example, i = 1 gives luminaire 110, texts 1100 to 1102, lamp 111, equipment 112,
                // geometry 113, surface 114 and file 115.
                int id = 100 + i * 10;
                Insert(db, "Luminaire", id, 1, "LUM-" + id, 1, 0);
                // A language 0 row becomes the text's default content and a row in another
                // language becomes its translation, so the name gets both and the number has only
                // a default.
                Insert(db, "LanguageDependentInfo", id * 10, id, 1, 0, 0, names[i][0]);
                Insert(db, "LanguageDependentInfo", id * 10 + 1, id, 1, 1031, 0, names[i][1]);
                Insert(db, "LanguageDependentInfo", id * 10 + 2, id, 2, 0, 0, "N-" + id);
                // The numbers scale with i so that the luminaires differ: i = 2 gives 3000.0 and
                // 30.0. The null is sent as DBNull.
                Insert(db, "Lamp", id + 1, 0, 1000.0 * (i + 1), 10.0 * (i + 1), 80.0, "LED", "GU10", null);
                // The ids passed tie these rows together: the surface (id + 4) belongs to the
                // geometry (id + 3) and names its LDC file (id + 5), and SurfaceEquipment links it
                // to the equipment (id + 2) holding lamp id + 1.
                Insert(db, "Equipment", id + 2, id, id + 1, 10.0 * (i + 1), 1, 0);
                Insert(db, "Geometry", id + 3, id, 0);
                Insert(db, "LightEmittingSurface", id + 4, id + 3, 0, id + 5);
                Insert(db, "SurfaceEquipment", id + 4, id + 2, 0);
                Insert(db, "File", id + 5, id + 4, 0, 0, "LDC", 0, 0);
            }

            db.CloseDBConnection();
        }

        /// <summary>
        /// The INSERT names no columns, so the values must follow the column order of the table in
        /// Catalogue.sql. For example, Geometry with 113, 110, 0 gives "INSERT INTO Geometry VALUES
        /// ([P0:], [P1:], [P2:]);".
        /// </summary>
        private static void Insert(OleDatabaseAccess db, string table, params object[] values) {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            string[] names = new string[values.Length];
            for (int i = 0; i < values.Length; i++) {
                names[i] = "[P" + i + ":]";
                // The parameter does not keep the given type, so each value reaches the database
                // in its own runtime type.
                parameters.Add(new OleDatabaseCommandParameter("P" + i + ":", System.Data.OleDb.OleDbType.Variant, values[i]));
            }

            db.ExecuteDBNonQuery("INSERT INTO " + table + " VALUES (" + string.Join(", ", names) + ");", parameters, false);
        }
    }
}
