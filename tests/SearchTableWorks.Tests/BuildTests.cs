/*
 * Exercises SearchTableManager against a catalogue database supplied by the Catalogue helper: full
 * builds, rebuilds of chosen articles, updates, cancellation, error logging and the database
 * status rows. Each test opens a Catalogue and a manager over its database path in using blocks,
 * so both are disposed even when an assertion fails. Builds and updates are started inside
 * Catalogue.Run, whose returned RunWorkerCompletedEventArgs gives the final result or the
 * cancelled flag. SearchTable content is then read one cell at a time through Catalogue.Cell,
 * keyed by article node id, language id, product part and search category.
 */
namespace SearchTableWorks.Tests {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using Xunit;

    public class BuildTests {
        /// <summary>
        /// Language 0 is the default language and must be in any list passed to a build: the
        /// language check test shows that a build without it writes nothing.
        /// </summary>
        private static readonly int[] Languages = { 0, 1031 };

        /// <summary>
        /// Collects the (part, category) pairs to write by calling Catalogue.Infos once per product
        /// part. The full build and the cancel test both use it, so adding a category here also
        /// lengthens the work that the cancel test has to interrupt.
        /// </summary>
        private static List<KeyValuePair<ProductParts, SearchCategories>> AllInfos() {
            List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article,
                SearchCategories.Name, SearchCategories.Number, SearchCategories.Picture, SearchCategories.DescriptionText,
                SearchCategories.DescriptionId, SearchCategories.TenderText, SearchCategories.MountingType,
                SearchCategories.DCMountingPlace, SearchCategories.DCMaxDimension, SearchCategories.DCControlable,
                SearchCategories.AdditionalText1, SearchCategories.AdditionalPicture1,
                SearchCategories.SortNo, SearchCategories.LDC, SearchCategories.ProductType);
            // Color is requested for both LuminaireCase and Lamp, and the two cells differ ("3"
            // against "warmweiss"), so a cell is keyed by the part and not only by the category.
            infos.AddRange(Catalogue.Infos(ProductParts.LuminaireCase, SearchCategories.Color));
            infos.AddRange(Catalogue.Infos(ProductParts.Lamp, SearchCategories.Name, SearchCategories.Flux, SearchCategories.Power,
                SearchCategories.DCLampType, SearchCategories.ILCOS, SearchCategories.Socket, SearchCategories.Color, SearchCategories.ColorIndex));
            infos.AddRange(Catalogue.Infos(ProductParts.Equipment, SearchCategories.Power, SearchCategories.NrLamps));
            infos.AddRange(Catalogue.Infos(ProductParts.Group1, SearchCategories.Name, SearchCategories.ID, SearchCategories.Picture,
                SearchCategories.DescriptionText, SearchCategories.AdditionalText1, SearchCategories.SortNo));
            infos.AddRange(Catalogue.Infos(ProductParts.Group2, SearchCategories.Name));
            return infos;
        }

        /// <summary>
        /// Runs the overload without an article list. The direct return is asserted inside the
        /// action and the worker's completion result is asserted afterwards, because both must be
        /// SUCCESS.
        /// </summary>
        [Fact]
        public void BuildWritesEveryPartReportsProgressAndZipsEachLanguage() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                List<int> progress = new List<int>();
                // The list is locked both in the handler and in the final SpinUntil check, because
                // progress reports and the test body may run on different threads.
                manager.OnProgressChanged += (sender, p) => { lock (progress) { progress.Add(p.ProgressPercentage); } };

                RunWorkerCompletedEventArgs e = Catalogue.Run(manager, () => Assert.Equal(NonQueryResult.SUCCESS, manager.BuildSearchTableInDb(Languages, AllInfos(), true, false)));

                Assert.Equal(NonQueryResult.SUCCESS, e.Result);
                // One article and one category give a different text per language; language 0
                // holds the default text.
                Assert.Equal("Deckenleuchte", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("Ceiling light", c.Cell(100, 0, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("N-100", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Number));
                // Article 200 has no Number row at all, so an article without a value for a
                // category gets no row rather than an empty one.
                Assert.Equal(0, c.Query("SELECT * FROM SearchTable WHERE ArticleNodeId = 200 AND Category = 'Number';").Rows.Count);
                // Picture, LDC, ID and type cells hold numbers stored as text, so the assertions
                // compare strings.
                Assert.Equal("101", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Picture));
                Assert.Equal("Runde Leuchte", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DescriptionText));
                Assert.Equal("4", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DescriptionId));
                Assert.Equal("Tender", c.Cell(100, 1031, ProductParts.Article, SearchCategories.TenderText));
                // Several mountings share one cell, joined by "|" in this order; a change to the
                // separator or the order breaks search strings built from it.
                Assert.Equal("Decke|Wall|Pendel", c.Cell(100, 1031, ProductParts.Article, SearchCategories.MountingType));
                Assert.Equal("Innen", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DCMountingPlace));
                Assert.Equal("60 cm", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DCMaxDimension));
                Assert.Equal("Dimmable", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DCControlable));
                Assert.Equal("IP44", c.Cell(100, 1031, ProductParts.Article, SearchCategories.AdditionalText1));
                Assert.Equal("102", c.Cell(100, 1031, ProductParts.Article, SearchCategories.AdditionalPicture1));
                // The same picture category is filled for language 1031 but empty for language 0,
                // so picture cells can differ by language.
                Assert.Equal(string.Empty, c.Cell(100, 0, ProductParts.Article, SearchCategories.AdditionalPicture1));
                Assert.Equal("5", c.Cell(100, 1031, ProductParts.Article, SearchCategories.SortNo));
                Assert.Equal("801", c.Cell(100, 1031, ProductParts.Article, SearchCategories.LDC));
                Assert.Equal("312", c.Cell(200, 1031, ProductParts.Article, SearchCategories.LDC));
                Assert.Equal("7", c.Cell(100, 1031, ProductParts.Article, SearchCategories.ProductType));
                Assert.Equal("3", c.Cell(100, 1031, ProductParts.LuminaireCase, SearchCategories.Color));
                Assert.Equal("LED 20W", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.Name));
                Assert.Equal("2000", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.Flux));
                Assert.Equal("20", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.Power));
                Assert.Equal("LED module", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.DCLampType));
                Assert.Equal("DSE", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.ILCOS));
                Assert.Equal("GU10", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.Socket));
                Assert.Equal("warmweiss", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.Color));
                Assert.Equal("80", c.Cell(100, 1031, ProductParts.Lamp, SearchCategories.ColorIndex));
                // The stored text uses a dot as the decimal separator, and this assertion requires
                // the dot whatever the culture of the test machine.
                Assert.Equal("24.5", c.Cell(100, 1031, ProductParts.Equipment, SearchCategories.Power));
                Assert.Equal("2", c.Cell(100, 1031, ProductParts.Equipment, SearchCategories.NrLamps));
                // Group1 and Group2 are separate parts with their own rows, each giving a
                // different name for the same article.
                Assert.Equal("Series A", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.Name));
                Assert.Equal("600", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.ID));
                Assert.Equal("601", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.Picture));
                Assert.Equal("Series text", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.DescriptionText));
                Assert.Equal("Group extra", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.AdditionalText1));
                Assert.Equal("7", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.SortNo));
                Assert.Equal("Family B", c.Cell(100, 1031, ProductParts.Group2, SearchCategories.Name));
                // Node 260 gets no row in any category or language.
                Assert.Equal(0, c.Query("SELECT * FROM SearchTable WHERE ArticleNodeId = 260;").Rows.Count);

                // One zip is written per requested language into the catalogue folder, named after
                // the language id; the cancel test relies on the language 0 zip being absent.
                Assert.True(System.IO.File.Exists(Path.Combine(c.Folder, "SearchTable(0).zip")));
                Assert.True(System.IO.File.Exists(Path.Combine(c.Folder, "SearchTable(1031).zip")));
                // Progress reports may still arrive after completion, so the test waits up to
                // 10000 ms for a report of 100 instead of checking at once.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => { lock (progress) { return progress.Contains(100); } }, 10000));
            }
        }

        /// <summary>
        /// First builds articles 100 and 200 without checking the result. It then edits
        /// LanguageDependentInfo row 21, which the later assertions show holds article 200's name
        /// in language 1031 ("Wandleuchte" becomes "Wandlampe").
        /// </summary>
        [Fact]
        public void BuildKeepsOrRefillsAnExistingTable() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.Name);
                Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, infos, new List<int> { 100, 200 }, true, false));
                c.Query("UPDATE LanguageDependentInfo SET Content = [P0:] WHERE ID = [P1:];", "Wandlampe", 21);

                // Called with both trailing flags false on a table that already has rows, the
                // build returns NOACTION and the old name stays.
                RunWorkerCompletedEventArgs kept = Catalogue.Run(manager, () => Assert.Equal(NonQueryResult.NOACTION, manager.BuildSearchTableInDb(Languages, infos, new List<int> { 200 }, false, false)));
                Assert.Equal(NonQueryResult.NOACTION, kept.Result);
                Assert.Equal("Wandleuchte", c.Cell(200, 1031, ProductParts.Article, SearchCategories.Name));

                // With the last flag true, article 200 is refilled from the edited text, while
                // article 100, which is not in the list, keeps its earlier rows.
                RunWorkerCompletedEventArgs refilled = Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, infos, new List<int> { 200 }, false, true));
                Assert.Equal(NonQueryResult.SUCCESS, refilled.Result);
                Assert.Equal("Wandlampe", c.Cell(200, 1031, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("Deckenleuchte", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Name));

                // An empty article list fails, even with the flags under which the first call
                // built rows.
                RunWorkerCompletedEventArgs empty = Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, infos, new List<int>(), true, false));
                Assert.Equal(NonQueryResult.FAIL, empty.Result);
            }
        }

        [Fact]
        public void BuildOnAMissingDatabaseDoesNothing() {
            using (Catalogue c = new Catalogue())
            using (SearchTableManager manager = new SearchTableManager(Path.Combine(c.Folder, "missing.db"), string.Empty)) {
                List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.Name);
                RunWorkerCompletedEventArgs failed = Catalogue.Run(manager, () => Assert.Equal(NonQueryResult.FAIL, manager.BuildSearchTableInDb(Languages, infos, true, false)));
                Assert.Equal(NonQueryResult.FAIL, failed.Result);

                RunWorkerCompletedEventArgs e = Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, infos, new List<int> { 100 }, true, false));
                Assert.Equal(NonQueryResult.NOACTION, e.Result);
                Assert.False(System.IO.File.Exists(Path.Combine(c.Folder, "missing.db")));
            }
        }

        [Fact]
        public void LanguageCheckNeedsTheDefaultLanguageAndNagsAboutUnsupportedOnes() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.Name);
                // Leaving out language 0 gives NOACTION and the error "Default Language NOT
                // selected!", and no row is written for any language.
                RunWorkerCompletedEventArgs noDefault = Catalogue.Run(manager, () => manager.BuildSearchTableInDb(new[] { 1031 }, infos, true, false));
                Assert.Equal(NonQueryResult.NOACTION, noDefault.Result);
                Assert.Contains(manager.Errors, error => error.Message == "Default Language NOT selected!");
                Assert.Equal(0, c.Query("SELECT * FROM SearchTable;").Rows.Count);

                // With the extra trailing argument true, the unsupported language 2057 turns the
                // result into WARNING and logs an error tagged with that language id. The
                // supported languages are still written, and 2057 gets no rows.
                RunWorkerCompletedEventArgs nagged = Catalogue.Run(manager, () => manager.BuildSearchTableInDb(new[] { 0, 1031, 2057 }, infos, true, false, true));
                Assert.Equal(NonQueryResult.WARNING, nagged.Result);
                Assert.Contains(manager.Errors, error => error.LangId == 2057 && error.Message == "Language 2057 not supported!");
                Assert.Equal("Wandleuchte", c.Cell(200, 1031, ProductParts.Article, SearchCategories.Name));
                Assert.Equal(0, c.Query("SELECT * FROM SearchTable WHERE LanguageId = 2057;").Rows.Count);
            }
        }

        [Fact]
        public void UpdateDeletesRewritesAndAddsArticles() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article, SearchCategories.Name);
                Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, infos, new List<int> { 100, 200 }, true, false));
                c.Query("UPDATE LanguageDependentInfo SET Content = [P0:] WHERE ID = [P1:];", "Wandlampe", 21);

                // The edit to row 21 before this call is what shows that article 200 was rewritten
                // from the database and not kept.
                RunWorkerCompletedEventArgs e = Catalogue.Run(manager, () => manager.UpdateSearchTableInDB(Languages, infos, new List<int> { 100 }, new List<int> { 200 }, new List<int> { 250 }));

                Assert.Equal(NonQueryResult.SUCCESS, e.Result);
                Assert.Equal(string.Empty, c.Cell(100, 0, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("Wandlampe", c.Cell(200, 1031, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("Spot", c.Cell(250, 1031, ProductParts.Article, SearchCategories.Name));
            }
        }

        [Fact]
        public void CancelStopsARunningBuild() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                RunWorkerCompletedEventArgs e = Catalogue.Run(manager, () => {
                    manager.BuildSearchTableInDb(Languages, AllInfos(), true, false);
                    manager.CancelSearchTableCreation();
                });

                // A cancelled run ends with Cancelled set. Fewer than three distinct article nodes
                // have rows, and no zip is written for language 0.
                Assert.True(e.Cancelled);
                Assert.True(c.Query("SELECT DISTINCT ArticleNodeId FROM SearchTable;").Rows.Count < 3);
                Assert.False(System.IO.File.Exists(Path.Combine(c.Folder, "SearchTable(0).zip")));
            }
        }

        [Fact]
        public void ArticleWithoutLdcLogsAnErrorAndKeepsItsOtherCategories() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                Catalogue.Run(manager, () => manager.BuildSearchTableInDb(Languages, Catalogue.Infos(ProductParts.Article, SearchCategories.LDC, SearchCategories.Name), true, false));

                EntryError error = Assert.Single(manager.Errors);
                Assert.Equal(250, error.ArticleNodeId);
                Assert.Equal(SearchCategories.LDC, error.Category);
                Assert.Equal("No LDC found.", error.Message);
                Assert.Equal("LUM-250", error.InternalIdentifier);
                // Despite that error, article 250's Name is still written and other articles' LDC
                // cells are filled, so a failing category skips only that one cell.
                Assert.Equal("Spot", c.Cell(250, 1031, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("312", c.Cell(200, 1031, ProductParts.Article, SearchCategories.LDC));
            }
        }

        [Fact]
        public void DatabaseStatusIsInsertedThenUpdated() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                manager.SetDatabaseStatus();
                // Ordering by Property puts DBTimeStamp at row 0 and DBType at row 1, and the
                // index-based assertions below rely on that order.
                DataTable first = c.Query("SELECT Property, [Value] FROM _DatabaseStatus ORDER BY Property;");
                manager.SetDatabaseStatus();
                DataTable second = c.Query("SELECT Property, [Value] FROM _DatabaseStatus ORDER BY Property;");

                Assert.Equal(2, second.Rows.Count);
                Assert.Equal("DBTimeStamp", second.Rows[0][0]);
                // The timestamp is stored as text that parses as a long, and it must grow between
                // the two calls.
                Assert.True(long.Parse((string)second.Rows[0][1]) > long.Parse((string)first.Rows[0][1]));
                Assert.Equal("DBType", second.Rows[1][0]);
                Assert.Equal("Catalogue", second.Rows[1][1]);
            }
        }
    }
}
