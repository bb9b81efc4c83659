/*
 * Checks a SearchTableManager against the catalogue from Catalogue.Full: which tables and
 * languages it reports, the pivot of article infos with its filters, sorting and joined multiple
 * values, copies of the search table, article id lookups, the per-language zip caches, and queries
 * made while a build runs. Most tests get their manager from Build, which fills the search table
 * for both languages and asserts success. Builds and updates are started through Catalogue.Run,
 * which waits for OnFinished. Cache files named SearchTable(lang).zip land in the catalogue
 * folder, and several tests open a second, fresh manager on the same file to see what a build or
 * write left there.
 */
namespace SearchTableWorks.Tests {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Xunit;

    public class QueryTests {
        /// <summary>
        /// The two language ids the catalogue has texts in; each build covers both.
        /// </summary>
        private static readonly int[] Languages = { 0, 1031 };

        /// <summary>
        /// Builds six article categories and the lamp flux for both languages; the caller owns the
        /// returned manager and must dispose it.
        /// </summary>
        private static SearchTableManager Build(Catalogue c) {
            List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article,
                SearchCategories.Name, SearchCategories.Number, SearchCategories.Picture, SearchCategories.DescriptionId,
                SearchCategories.MountingType, SearchCategories.LDC);
            infos.AddRange(Catalogue.Infos(ProductParts.Lamp, SearchCategories.Flux));
            SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty);
            RunWorkerCompletedEventArgs e = Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, infos, true, false));
            Assert.Equal(NonQueryResult.SUCCESS, e.Result);
            return manager;
        }

        /// <summary>
        /// Keeps the raw cell objects, so the assertions can tell DBNull apart from a string.
        /// </summary>
        private static List<object> Column(DataTable table, string column) {
            List<object> values = new List<object>();
            foreach (DataRow row in table.Rows) {
                values.Add(row[column]);
            }

            return values;
        }

        [Fact]
        public void TableChecksFollowTheDatabase() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty))
            using (SearchTableManager missing = new SearchTableManager(Path.Combine(c.Folder, "missing.db"), string.Empty)) {
                Assert.True(manager.DoesTableExist("Luminaire"));
                // Before any build the search table does not exist, yet IsTableEmpty still reports
                // it as empty.
                Assert.False(manager.DoesTableExist("SearchTable"));
                Assert.True(manager.IsTableEmpty("SearchTable"));
                Assert.False(manager.IsTableEmpty("Luminaire"));

                // Restricting the build to id 999, which no luminaire has, creates the table
                // without rows; the lower-case lookup that follows shows that table names match
                // regardless of case.
                Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, Catalogue.Infos(ProductParts.Article, SearchCategories.Name), new List<int> { 999 }, true, false));
                Assert.True(manager.DoesTableExist("searchtable"));
                Assert.True(manager.IsTableEmpty("SearchTable"));

                Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, Catalogue.Infos(ProductParts.Article, SearchCategories.Name), new List<int> { 200 }, true, false));
                Assert.False(manager.IsTableEmpty("SearchTable"));

                // A manager on a path with no file reports no tables, calls an absent table empty,
                // and does not create the file.
                Assert.False(missing.DoesTableExist("Luminaire"));
                Assert.True(missing.IsTableEmpty("SearchTable"));
                Assert.False(System.IO.File.Exists(Path.Combine(c.Folder, "missing.db")));
            }
        }

        [Fact]
        public void LanguageChecksFindTheLanguagesOfTextsAndOfTheSearchTable() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                Assert.True(manager.IsLangIdInDatabase(0));
                Assert.True(manager.IsLangIdInDatabase(1031));
                Assert.False(manager.IsLangIdInDatabase(2057));
                Assert.Equal(new List<int> { 0, 1031 }, manager.GetUsedLanguageList());
                Assert.False(manager.IsLangIdInSearchTable(1031));

                // The languages are written by a second manager that is disposed at once, and the
                // first manager then reports them.
                Build(c).Dispose();
                Assert.True(manager.IsLangIdInSearchTable(0));
                Assert.True(manager.IsLangIdInSearchTable(1031));
                Assert.False(manager.IsLangIdInSearchTable(2057));
            }
        }

        [Fact]
        public void PivotShowsTheArticleInfosFilteredAndOrdered() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                DataTable table;
                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleInfoTable(1031, out table));
                // Without a list of infos the pivot has only these columns, in this order, even
                // though Name, Number and MountingType were built too; the cell values come back
                // as strings.
                Assert.Equal(new[] { "ArticleNodeId", "Article_LDC", "Article_DescriptionId", "Article_Picture" }, table.Columns.Cast<DataColumn>().Select(col => col.ColumnName));
                // Article 260 is absent because it is marked deleted.
                Assert.Equal(new List<object> { "100", "200", "250" }, Column(table, "ArticleNodeId"));
                // Article 100 shows 801, the file on its lamp, rather than 302 on its surface; 200
                // shows its surface file 312; 250 has neither.
                Assert.Equal(new List<object> { "801", "312", System.DBNull.Value }, Column(table, "Article_LDC"));
                Assert.Equal(new List<object> { "4", System.DBNull.Value, System.DBNull.Value }, Column(table, "Article_DescriptionId"));
                // Articles without a picture get -1 rather than null, the same value the lookup
                // test searches for.
                Assert.Equal(new List<object> { "101", "-1", "-1" }, Column(table, "Article_Picture"));

                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleInfoTable(1031, out table, new List<int> { 200 }));
                Assert.Equal(new List<object> { "200" }, Column(table, "ArticleNodeId"));
                // A null list means all articles, but an empty list gives no rows.
                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleInfoTable(1031, out table, new List<int>()));
                Assert.Equal(0, table.Rows.Count);

                List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.Name, SearchCategories.Number);
                infos.AddRange(Catalogue.Infos(ProductParts.Lamp, SearchCategories.Flux));
                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleInfoTable(1031, out table, null, false, infos, "Article_Name DESC"));
                // Spot and N-100 are stored only in language 0 yet appear in the 1031 pivot, and
                // the sort string orders the rows by the pivot column name.
                Assert.Equal(new List<object> { "Wandleuchte", "Spot", "Deckenleuchte" }, Column(table, "Article_Name"));
                Assert.Equal(new List<object> { System.DBNull.Value, System.DBNull.Value, "N-100" }, Column(table, "Article_Number"));
                // Flux is numeric in the catalogue but comes back as text: lamp 810 gives 1000 for
                // article 200, lamp 800 gives 2000 for article 100, and article 250 has no lamp.
                Assert.Equal(new List<object> { "1000", System.DBNull.Value, "2000" }, Column(table, "Lamp_Flux"));
            }
        }

        [Fact]
        public void PivotJoinsMultipleValuesUpToTheirLimit() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.MountingType);
                DataTable table;
                manager.GetArticleInfoTable(1031, out table, new List<int> { 100 }, false, infos);
                // With no criterion for this category, only one of the three mounting names is
                // shown.
                Assert.Equal("Pendel", table.Rows[0]["Article_MountingType"]);

                // Criteria are read at each pivot call, so adding one changes the next result; all
                // three names are joined in mounting order with the separator.
                manager.MultipleValueCriteria.Add(new MultiValueInformation(ProductParts.Article, SearchCategories.MountingType, "; ", 2));
                manager.GetArticleInfoTable(1031, out table, new List<int> { 100 }, false, infos);
                Assert.Equal("Decke; Wall; Pendel", table.Rows[0]["Article_MountingType"]);

                // Replacing the criterion with a count of 1 changes the joined text, and
                // PrintedItems reads back the count given.
                manager.MultipleValueCriteria[0] = new MultiValueInformation(ProductParts.Article, SearchCategories.MountingType, "; ", 1);
                manager.GetArticleInfoTable(1031, out table, new List<int> { 100 }, false, infos);
                Assert.NotEqual("Decke; Wall; Pendel", table.Rows[0]["Article_MountingType"]);
                Assert.Equal(1, manager.MultipleValueCriteria[0].PrintedItems);
            }
        }

        [Fact]
        public void NewPivotReloadsTheTableAndWritesAMissingZip() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                string zip = Path.Combine(c.Folder, "SearchTable(1031).zip");
                DataTable table;
                // Deleting the zip after a first pivot call checks that GetNewArticleInfoTable
                // reloads the rows and writes the file again.
                manager.GetArticleInfoTable(1031, out table);
                System.IO.File.Delete(zip);

                Assert.Equal(QueryResult.SUCCESS, manager.GetNewArticleInfoTable(1031, out table));
                Assert.Equal(3, table.Rows.Count);
                Assert.True(System.IO.File.Exists(zip));
            }
        }

        [Fact]
        public void SearchTableOfALanguageIsACopyOfItsRows() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                // The expected count comes straight from the database, not from the manager.
                int rows = c.Query("SELECT * FROM SearchTable WHERE LanguageId = 1031;").Rows.Count;
                DataTable table;
                Assert.Equal(QueryResult.SUCCESS, manager.GetSearchTableFromDb(1031, out table));
                Assert.Equal(rows, table.Rows.Count);
                Assert.Equal(QueryResult.SUCCESS, manager.GetSearchTableFromDb(1031, out table));
                // Clearing the returned table leaves manager.SearchTable full, so the caller gets
                // a copy.
                table.Rows.Clear();
                Assert.Equal(rows, manager.SearchTable.Rows.Count);

                // A language with no rows in the search table gives an error.
                Assert.Equal(QueryResult.ERROR, manager.GetSearchTableFromDb(2057, out table));
            }

            using (Catalogue c = new Catalogue())
            using (SearchTableManager unbuilt = new SearchTableManager(c.DbPath, string.Empty)) {
                DataTable table;
                // On a database without a search table, the out table is null as well as the
                // result being an error.
                Assert.Equal(QueryResult.ERROR, unbuilt.GetSearchTableFromDb(1031, out table));
                Assert.Null(table);
            }
        }

        [Fact]
        public void ArticleIdsAreFoundByTextNumberAndId() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                List<int> ids;
                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleNodeIdList(1031, new SearchTableEntry(0, 1031, ProductParts.Article, SearchCategories.Name, "Deckenleuchte", 0), out ids));
                Assert.Equal(new List<int> { 100 }, ids);
                // Numeric categories are matched by a double value; 1000.0 finds article 200
                // through its lamp.
                manager.GetArticleNodeIdList(1031, new SearchTableEntry(0, 1031, ProductParts.Lamp, SearchCategories.Flux, 1000.0, 0), out ids);
                Assert.Equal(new List<int> { 200 }, ids);
                // Searching for -1 finds the articles that have no picture.
                manager.GetArticleNodeIdList(1031, new SearchTableEntry(0, 1031, ProductParts.Article, SearchCategories.Picture, -1, 0), out ids);
                Assert.Equal(new List<int> { 200, 250 }, ids);
                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleNodeIdList(1031, out ids));
                Assert.Equal(new List<int> { 100, 200, 250 }, ids);

                // An ID entry holding a long gives ERROR and a null list.
                Assert.Equal(QueryResult.ERROR, manager.GetArticleNodeIdList(1031, new SearchTableEntry(0, 1031, ProductParts.Article, SearchCategories.ID, 5L, 0), out ids));
                Assert.Null(ids);
                Assert.Equal(QueryResult.ERROR, manager.GetArticleNodeIdList(2057, out ids));
            }
        }

        [Fact]
        public void ZipCacheIsWrittenAndReadPerLanguage() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                string zip = Path.Combine(c.Folder, "SearchTable(1031).zip");
                System.IO.File.Delete(zip);
                // With overwrite false, a write succeeds only when no zip exists yet; with true,
                // it rewrites the file each time.
                Assert.True(manager.WriteLanguageDependendXmlTable(1031, false));
                Assert.False(manager.WriteLanguageDependendXmlTable(1031, false));
                Assert.True(manager.WriteLanguageDependendXmlTable(1031, true));
                // Reading fails for a language that has no zip file.
                Assert.False(manager.ReadLanguageDependendXmlTable(2057));
                List<int> ids;
                Assert.Equal(QueryResult.SUCCESS, manager.GetArticleNodeIdList(1031, out ids));
                Assert.Equal(new List<int> { 100, 200, 250 }, ids);
                Assert.True(manager.WriteLanguageDependendXmlTable(1031, true));

                using (SearchTableManager reader = new SearchTableManager(c.DbPath, string.Empty)) {
                    // A fresh manager loads its search table from the zip alone: LangId is set,
                    // ArticleNodeId comes back typed as int, and no xml file is left beside the
                    // zip.
                    Assert.True(reader.ReadLanguageDependendXmlTable(1031));
                    Assert.Equal(1031, reader.LangId);
                    Assert.Equal(typeof(int), reader.SearchTable.Columns["ArticleNodeId"].DataType);
                    Assert.False(System.IO.File.Exists(Path.Combine(c.Folder, "SearchTable(1031).xml")));
                    reader.GetArticleNodeIdList(1031, out ids);
                    Assert.Equal(new List<int> { 100, 200, 250 }, ids);

                    // The reader holds language 1031, yet a language-0 lookup still finds article
                    // 100.
                    reader.GetArticleNodeIdList(0, new SearchTableEntry(0, 0, ProductParts.Article, SearchCategories.Name, "Ceiling light", 0), out ids);
                    Assert.Equal(new List<int> { 100 }, ids);
                }
            }
        }

        [Fact]
        public void ZipsHoldTheRowsOfTheLatestBuild() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = Build(c)) {
                // Only the database text changes here; the update run for article 200 must carry
                // it into what a fresh manager reads.
                c.Query("UPDATE LanguageDependentInfo SET Content = [P0:] WHERE ID = [P1:];", "Wandlampe", 21);
                Catalogue.Run(manager, () => manager.UpdateSearchTableInDB(Languages, Catalogue.Infos(ProductParts.Article, SearchCategories.Name), new List<int>(), new List<int> { 200 }, new List<int>()));

                using (SearchTableManager reader = new SearchTableManager(c.DbPath, string.Empty)) {
                    DataTable table;
                    reader.GetArticleInfoTable(1031, out table, new List<int> { 200 }, false, Catalogue.Infos(ProductParts.Article, SearchCategories.Name));
                    Assert.Equal("Wandlampe", table.Rows[0]["Article_Name"]);
                }
            }
        }

        [Fact]
        public void QueriesDuringABuildGetTheirLanguageAndTheZipsGetTheBuild() {
            using (Catalogue c = Catalogue.Full()) {
                // A hundred extra luminaires lengthen the build, which gives the loop below time
                // to query while the build runs.
                for (int id = 1000; id < 1100; id++) {
                    c.Insert("Luminaire", id, 1, "LUM-" + id, 7, 0);
                    c.Insert("LanguageDependentInfo", id * 10, id, 1, 0, 0, "Light");
                    c.Insert("LanguageDependentInfo", id * 10 + 1, id, 1, 1031, 0, "Leuchte");
                }

                using (SearchTableManager manager = Build(c)) {
                    List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.Name);
                    // Every text gets a trailing # before the rebuild, so a name without it comes
                    // from the old table and a name with it comes from the new build.
                    c.Query("UPDATE LanguageDependentInfo SET Content = Content || '#';");
                    ManualResetEventSlim finished = new ManualResetEventSlim();
                    // This second handler stays attached for the life of the manager and lets the
                    // loop stop; because a ManualResetEventSlim stays set, the Wait inside Run,
                    // reached only after the loop, returns at once.
                    manager.OnFinished += (sender, e) => finished.Set();
                    List<string> names = new List<string>();
                    Catalogue.Run(manager, () => {
                        manager.BuildSearchTableInDb(Languages, infos, true, false);
                        do {
                            foreach (int lang in Languages) {
                                DataTable table;
                                if (manager.GetArticleInfoTable(lang, out table, new List<int> { 100 }, false, infos) == QueryResult.SUCCESS) {
                                    // Queries that fail during the build are skipped; those that
                                    // succeed must return the text of their own language.
                                    names.Add(lang + ":" + table.Rows[0]["Article_Name"].ToString().TrimEnd('#'));
                                }
                            }
                        } while (!finished.Wait(1));
                    });

                    // Trimming the # lets both old and new rows pass, so the only check is that no
                    // query got the other language's text.
                    Assert.All(names, name => Assert.Contains(name, new[] { "0:Ceiling light", "1031:Deckenleuchte" }));
                    foreach (int lang in Languages) {
                        using (SearchTableManager reader = new SearchTableManager(c.DbPath, string.Empty)) {
                            DataTable table;
                            reader.GetArticleInfoTable(lang, out table, new List<int> { 100 }, false, infos);
                            // Fresh managers opened after the build read names ending in #, which
                            // shows they get the rebuilt rows.
                            Assert.EndsWith("#", (string)table.Rows[0]["Article_Name"]);
                        }
                    }
                }
            }
        }
    }
}
