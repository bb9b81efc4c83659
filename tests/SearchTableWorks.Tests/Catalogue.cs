// Test helper: a catalogue database in a temporary folder, made from the stand-in schema, and a
// build of its search table.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SearchTableWorks.Tests {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Threading;
    using Dial.Data.OleDatabases;
    using Xunit;

    /// <summary>
    /// Each instance gets its own folder, named with a new GUID under the temp path, so two
    /// catalogues never share a database file or the zip files a search-table manager writes beside
    /// it.
    /// </summary>
    public sealed class Catalogue : IDisposable {
        /// <summary>
        /// Opened once in the constructor on DbPath and used by Insert, Query and Cell; the
        /// managers in the tests are given the same path and open the file themselves.
        /// </summary>
        private readonly OleDatabaseAccess m_Db;

        public Catalogue() {
            this.Folder = Path.Combine(Path.GetTempPath(), "SearchTableWorks.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
            this.DbPath = Path.Combine(this.Folder, "Catalogue.db");
            // The database file exists, empty, before the access object is made on it, and the
            // tables come only from Catalogue.sql in the test output folder, so that script must
            // sit next to the test assembly or reading it throws.
            System.IO.File.WriteAllBytes(this.DbPath, new byte[0]);
            this.m_Db = new OleDatabaseAccess(this.DbPath, string.Empty);
            this.m_Db.ExecuteDBNonQuery(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Catalogue.sql")), null, false);
        }

        /// <summary>
        /// Dispose removes this folder whole; tests also look here for cache files such as
        /// SearchTable(1031).zip.
        /// </summary>
        public string Folder { get; private set; }

        public string DbPath { get; private set; }

        /// <summary>
        /// Luminaire 100 has a part of every kind, 200 a plain LDC, 250 no LDC, and 260 is
        /// deleted; names are in languages 0 and 1031.
        /// </summary>
        public static Catalogue Full() {
            Catalogue c = new Catalogue();
            // Insert names no columns, so the values of each row follow the column order of its
            // table in Catalogue.sql.
            c.Insert("Luminaire", 100, 1, "LUM-100", 7, 0);
            c.Insert("LanguageDependentInfo", 1, 100, 1, 0, 0, "Ceiling light");
            c.Insert("LanguageDependentInfo", 2, 100, 1, 1031, 0, "Deckenleuchte");
            c.Insert("LanguageDependentInfo", 3, 100, 2, 0, 0, "N-100");
            c.Insert("LanguageDependentInfo", 4, 100, 3, 0, 0, "Round light");
            c.Insert("LanguageDependentInfo", 5, 100, 3, 1031, 0, "Runde Leuchte");
            c.Insert("LanguageDependentInfo", 6, 100, 4, 0, 0, "Tender");
            c.Insert("LanguageDependentInfo", 7, 100, 6, 0, 1, "IP44");
            c.Insert("Info", 100, 16, 1, 5.0, null);
            c.Insert("File", 101, 100, 0, 0, "Main", 1, 0);
            c.Insert("File", 102, 100, 1, 1031, "Pic1", 1, 1);
            c.Insert("Mounting", 103, 100, 3, 1, 0);
            c.Insert("Mounting", 104, 100, 4, 1, 1);
            c.Insert("Mounting", 105, 100, 5, 1, 1);
            c.Insert("MountingTypeName", 3, 1, 0, "Ceiling");
            c.Insert("MountingTypeName", 3, 1, 1031, "Decke");
            c.Insert("MountingTypeName", 4, 1, 0, "Wall");
            c.Insert("MountingTypeName", 5, 1, 1031, "Pendel");
            c.Insert("DesignCategory", 500, 1);
            c.Insert("LanguageDependentInfo", 8, 500, 1, 0, 0, "Indoor");
            c.Insert("LanguageDependentInfo", 9, 500, 1, 1031, 0, "Innen");
            // The same link is inserted twice, so the build meets a duplicate link between article
            // 100 and design category 500.
            c.Insert("ArticleLink", 100, 500);
            c.Insert("ArticleLink", 100, 500);
            c.Insert("DesignCategory", 510, 6);
            c.Insert("LanguageDependentInfo", 18, 510, 1, 0, 0, "Dimmable");
            c.Insert("ArticleLink", 100, 510);
            c.Insert("DesignCategory", 520, 7);
            c.Insert("LanguageDependentInfo", 19, 520, 1, 0, 0, "60 cm");
            c.Insert("ArticleLink", 100, 520);
            c.Insert("SortingGroup", 600, 2);
            c.Insert("ArticleLink", 100, 600);
            c.Insert("LanguageDependentInfo", 10, 600, 1, 0, 0, "Series A");
            c.Insert("LanguageDependentInfo", 11, 600, 3, 0, 0, "Series text");
            c.Insert("LanguageDependentInfo", 12, 600, 6, 0, 1, "Group extra");
            c.Insert("File", 601, 600, 0, 0, "GroupPic", 1, 0);
            c.Insert("Info", 600, 16, 1, 7.0, null);
            c.Insert("SortingGroup", 610, 3);
            c.Insert("ArticleLink", 100, 610);
            c.Insert("LanguageDependentInfo", 13, 610, 1, 0, 0, "Family B");
            c.Insert("Equipment", 700, 100, 800, 24.5, 2, 1);
            c.Insert("Lamp", 800, 900, 2000.0, 20.0, 80.0, "DSE", "GU10", 801);
            c.Insert("File", 801, 800, 0, 0, "Photometry", 0, 0);
            c.Insert("LanguageDependentInfo", 14, 800, 1, 0, 0, "LED 20W");
            c.Insert("LanguageDependentInfo", 15, 800, 5, 0, 0, "warm white");
            c.Insert("LanguageDependentInfo", 16, 800, 5, 1031, 0, "warmweiss");
            c.Insert("DesignCategory", 900, 7);
            c.Insert("LanguageDependentInfo", 17, 900, 1, 0, 0, "LED module");
            c.Insert("Geometry", 300, 100, 3);
            c.Insert("LightEmittingSurface", 301, 300, 1, 302);
            c.Insert("File", 302, 301, 0, 0, "Case LDC", 0, 0);
            c.Insert("SurfaceEquipment", 301, 700, 0);

            c.Insert("Luminaire", 200, 2, "LUM-200", 7, 0);
            c.Insert("LanguageDependentInfo", 20, 200, 1, 0, 0, "Wall light");
            c.Insert("LanguageDependentInfo", 21, 200, 1, 1031, 0, "Wandleuchte");
            c.Insert("Equipment", 710, 200, 810, 12.0, 1, 0);
            // Lamp 810 has null where lamp 800 has file 801, and the pivot test expects article
            // 200 to take its LDC from surface file 312.
            c.Insert("Lamp", 810, 900, 1000.0, 10.0, 90.0, "DSE", "E27", null);
            c.Insert("Geometry", 310, 200, 5);
            c.Insert("LightEmittingSurface", 311, 310, 0, 312);
            c.Insert("File", 312, 311, 0, 0, "LDC", 0, 0);
            c.Insert("SurfaceEquipment", 311, 710, 0);

            c.Insert("Luminaire", 250, 3, "LUM-250", 7, 0);
            c.Insert("LanguageDependentInfo", 25, 250, 1, 0, 0, "Spot");
            c.Insert("Geometry", 320, 250, 1);
            // The surface of article 250 has no file, which leaves that article without any LDC
            // value.
            c.Insert("LightEmittingSurface", 321, 320, 0, null);

            c.Insert("Luminaire", 260, 4, "LUM-260", 7, 1);
            c.Insert("LanguageDependentInfo", 26, 260, 1, 0, 0, "Gone");
            return c;
        }

        /// <summary>
        /// Pairs the one part with each category in the order given, the form the build and pivot
        /// calls take; Infos(Article, Name, Number) gives (Article, Name) then (Article, Number),
        /// and no categories give an empty list.
        /// </summary>
        public static List<KeyValuePair<ProductParts, SearchCategories>> Infos(ProductParts part, params SearchCategories[] categories) {
            return new List<KeyValuePair<ProductParts, SearchCategories>>(Array.ConvertAll(categories, c => new KeyValuePair<ProductParts, SearchCategories>(part, c)));
        }

        /// <summary>
        /// Starts a build or an update and waits for OnFinished.
        /// </summary>
        public static RunWorkerCompletedEventArgs Run(SearchTableManager manager, Action start) {
            // The handler is attached before start runs, so a finish raised at once is still
            // caught; Wait fails the test after 60 seconds, and the finally block detaches the
            // handler so a later Run on the same manager cannot set this event.
            ManualResetEventSlim finished = new ManualResetEventSlim();
            RunWorkerCompletedEventArgs args = null;
            RunWorkerCompletedEventHandler handler = (sender, e) => {
                args = e;
                finished.Set();
            };
            manager.OnFinished += handler;
            try {
                start();
                Assert.True(finished.Wait(60000), "OnFinished was not raised.");
            } finally {
                manager.OnFinished -= handler;
            }

            // Never null once the assertion has passed, because the handler stores the arguments
            // before it sets the event.
            return args;
        }

        public void Insert(string table, params object[] values) {
            // Builds one positional placeholder per value, [P0:], [P1:] and so on, matching the
            // names made by Parameters; only the table name is pasted into the SQL, the values go
            // as parameters.
            string[] names = new string[values.Length];
            for (int i = 0; i < values.Length; i++) {
                names[i] = "[P" + i + ":]";
            }

            this.m_Db.ExecuteDBNonQuery("INSERT INTO " + table + " VALUES (" + string.Join(", ", names) + ");", Parameters(values), false);
        }

        /// <summary>
        /// Runs a query whose parameters are [P0:], [P1:], ... in the order of the values.
        /// </summary>
        public DataTable Query(string sql, params object[] values) {
            // The tests also send UPDATE statements through here, using the same placeholder names
            // as Insert.
            return this.m_Db.ExecuteDBQuery(sql, Parameters(values), false);
        }

        /// <summary>
        /// The values of one article, part and category in a language, joined in row order: the
        /// text, else the number, else the id.
        /// </summary>
        public string Cell(int articleId, int langId, ProductParts part, SearchCategories category) {
            // Each row gives its text if set, otherwise its number, otherwise its row id,
            // formatted with the invariant culture; a row with no text and NumericValue 2000
            // yields "2000", text rows Decke and Wall yield "Decke|Wall", and no rows yield an
            // empty string.
            List<string> values = new List<string>();
            foreach (DataRow row in this.Query("SELECT [Value], NumericValue, Id FROM SearchTable WHERE ArticleNodeId = [P0:] AND LanguageId = [P1:] AND ProductPart = [P2:] AND Category = [P3:];", articleId, langId, part.ToString(), category.ToString()).Rows) {
                values.Add(Convert.ToString(row[0] is DBNull ? row[1] is DBNull ? row[2] : row[1] : row[0], System.Globalization.CultureInfo.InvariantCulture));
            }

            return string.Join("|", values);
        }

        public void Dispose() {
            // Recursive, so the database goes together with any cache files a manager wrote beside
            // it.
            Directory.Delete(this.Folder, true);
        }

        private static OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> Parameters(object[] values) {
            // Names are P0:, P1:, ... without brackets, pairing each value with the placeholder of
            // the same index; the Variant type lets ints, doubles and strings go through one path.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            for (int i = 0; i < values.Length; i++) {
                parameters.Add(new OleDatabaseCommandParameter("P" + i + ":", OleDbType.Variant, values[i]));
            }

            return parameters;
        }
    }
}
