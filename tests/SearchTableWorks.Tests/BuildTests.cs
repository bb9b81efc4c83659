namespace SearchTableWorks.Tests {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using Xunit;

    public class BuildTests {
        private static readonly int[] Languages = { 0, 1031 };

        private static List<KeyValuePair<ProductParts, SearchCategories>> AllInfos() {
            List<KeyValuePair<ProductParts, SearchCategories>> infos = Catalogue.Infos(ProductParts.Article,
                SearchCategories.Name, SearchCategories.Number, SearchCategories.Picture, SearchCategories.DescriptionText,
                SearchCategories.DescriptionId, SearchCategories.TenderText, SearchCategories.MountingType,
                SearchCategories.DCMountingPlace, SearchCategories.AdditionalText1, SearchCategories.AdditionalPicture1,
                SearchCategories.SortNo, SearchCategories.LDC, SearchCategories.ProductType);
            infos.AddRange(Catalogue.Infos(ProductParts.LuminaireCase, SearchCategories.Color));
            infos.AddRange(Catalogue.Infos(ProductParts.Lamp, SearchCategories.Name, SearchCategories.Flux, SearchCategories.Power,
                SearchCategories.DCLampType, SearchCategories.ILCOS, SearchCategories.Socket, SearchCategories.Color, SearchCategories.ColorIndex));
            infos.AddRange(Catalogue.Infos(ProductParts.Equipment, SearchCategories.Power, SearchCategories.NrLamps));
            infos.AddRange(Catalogue.Infos(ProductParts.Group1, SearchCategories.Name, SearchCategories.ID, SearchCategories.Picture,
                SearchCategories.DescriptionText, SearchCategories.AdditionalText1, SearchCategories.SortNo));
            infos.AddRange(Catalogue.Infos(ProductParts.Group2, SearchCategories.Name));
            return infos;
        }

        [Fact]
        public void BuildWritesEveryPartReportsProgressAndZipsEachLanguage() {
            using (Catalogue c = Catalogue.Full())
            using (SearchTableManager manager = new SearchTableManager(c.DbPath, string.Empty)) {
                List<int> progress = new List<int>();
                manager.OnProgressChanged += (sender, p) => { lock (progress) { progress.Add(p.ProgressPercentage); } };

                RunWorkerCompletedEventArgs e = Catalogue.Run(manager, () => Assert.Equal(NonQueryResult.SUCCESS, manager.BuildSearchTableInDb(Languages, AllInfos(), true, false)));

                Assert.Equal(NonQueryResult.SUCCESS, e.Result);
                Assert.Equal("Deckenleuchte", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("Ceiling light", c.Cell(100, 0, ProductParts.Article, SearchCategories.Name));
                Assert.Equal("N-100", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Number));
                Assert.Equal("101", c.Cell(100, 1031, ProductParts.Article, SearchCategories.Picture));
                Assert.Equal("Runde Leuchte", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DescriptionText));
                Assert.Equal("4", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DescriptionId));
                Assert.Equal("Tender", c.Cell(100, 1031, ProductParts.Article, SearchCategories.TenderText));
                Assert.Equal("Decke|Wall|Pendel", c.Cell(100, 1031, ProductParts.Article, SearchCategories.MountingType));
                Assert.Equal("Innen", c.Cell(100, 1031, ProductParts.Article, SearchCategories.DCMountingPlace));
                Assert.Equal("IP44", c.Cell(100, 1031, ProductParts.Article, SearchCategories.AdditionalText1));
                Assert.Equal("102", c.Cell(100, 1031, ProductParts.Article, SearchCategories.AdditionalPicture1));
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
                Assert.Equal("24.5", c.Cell(100, 1031, ProductParts.Equipment, SearchCategories.Power));
                Assert.Equal("2", c.Cell(100, 1031, ProductParts.Equipment, SearchCategories.NrLamps));
                Assert.Equal("Series A", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.Name));
                Assert.Equal("600", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.ID));
                Assert.Equal("601", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.Picture));
                Assert.Equal("Series text", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.DescriptionText));
                Assert.Equal("Group extra", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.AdditionalText1));
                Assert.Equal("7", c.Cell(100, 1031, ProductParts.Group1, SearchCategories.SortNo));
                Assert.Equal("Family B", c.Cell(100, 1031, ProductParts.Group2, SearchCategories.Name));
                Assert.Equal(0, c.Query("SELECT * FROM SearchTable WHERE ArticleNodeId = 260;").Rows.Count);

                Assert.True(System.IO.File.Exists(Path.Combine(c.Folder, "SearchTable(0).zip")));
                Assert.True(System.IO.File.Exists(Path.Combine(c.Folder, "SearchTable(1031).zip")));
                Assert.True(SpinWait(() => { lock (progress) { return progress.Contains(100); } }));
            }
        }

        private static bool SpinWait(System.Func<bool> condition) {
            return System.Threading.SpinWait.SpinUntil(condition, 10000);
        }
    }
}
