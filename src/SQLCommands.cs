/*
 * Holds the Access SQL texts that SearchTableManager runs: deleting and inserting SearchTable
 * rows, loading one language's rows, crosstab pivots, and counting or listing languages. Bracketed
 * names such as [ArtID:] or [langId] are placeholders, and the callers shown create parameters
 * with exactly these names, so renaming one here means renaming it where its parameter is built.
 */
namespace SearchTableWorks {
    public partial class SearchTableManager {
        private struct SQLCommands {

            public static string DeleteSearchTableEntries {
                // Removes the rows of one article in all languages; DeleteEntries binds [ArtID:]
                // again for each id inside one transaction.
                get { return "Delete * FROM SearchTable WHERE ArticleNodeId = [ArtID:];"; }
            }

            public static string InsertSearchTableEntry {
                // Writes one SearchTableEntry; its eight placeholders are filled from
                // entry.ToParamCollection() in WriteArticleInSearchTable.
                get { return "INSERT INTO SearchTable ( ArticleNodeId, LanguageId, ProductPart, Category, [Value], NumericValue, Id, ParentId ) VALUES ( [ArtId:], [LangId:], [ProdPart:], [Cat:], [Val:], [NumVal:], [IdVal:], [Parent:] );"; }
            }

            public static string GetArticleIdFromSearchTable {
                // Distinct articles with a row for one part and category; there is no language
                // condition, so each article appears once.
                get { return "SELECT DISTINCT ArticleNodeId FROM SearchTable WHERE ProductPart = [Part:] AND Category = [Cat:] "; }
            }

            public static string PreFilterLangIdString {
                // One language's rows without the LanguageId column, ordered by article;
                // PreFilterDbTable caches the result, and later code reads these column names.
                get { return "SELECT ArticleNodeId, ProductPart, Category, [Value], NumericValue, Id, ParentId FROM SearchTable WHERE LanguageId = [LangId:] ORDER BY ArticleNodeId;"; }
            }

            public static string GetSearchTableString {
                get { return "SELECT SearchTable.* FROM SearchTable;"; }
            }

            public static string GetArticleInfoTableForIds {
                get {
                    // Access crosstab: the value picks text, then number, then id, and columns are
                    // named "Part_Category" like the in-memory pivot. One parameter binds one
                    // value, so {0} is left for the id list, one parameter per id, e.g.
                    // "[Id0:], [Id1:]".
                    return string.Format("{0} {1} {2} {3} {4} {5}",
                        "TRANSFORM First(IIf([Value] Is Not Null,[Value],IIf([NumericValue] Is Not Null,[NumericValue],[Id]))) AS Wert",
                        "SELECT SearchTable.ArticleNodeId",
                        "FROM SearchTable",
                        "WHERE (((SearchTable.LanguageId)=[LangId:]) AND ((SearchTable.ArticleNodeId) In ({0})))",
                        "GROUP BY SearchTable.ArticleNodeId",
                        "PIVOT [ProductPart] & '_' & [Category];");
                }
            }

            public static string GetArticleInfoTableForAll {
                get {
                    // Same crosstab as the id variant but without the id filter, so only [LangId:]
                    // is bound.
                    return string.Format("{0} {1} {2} {3} {4} {5}",
                        "TRANSFORM First(IIf([Value] Is Not Null,[Value],IIf([NumericValue] Is Not Null,[NumericValue],[Id]))) AS Wert",
                        "SELECT SearchTable.ArticleNodeId",
                        "FROM SearchTable",
                        "WHERE (((SearchTable.LanguageId)=[LangId:]))",
                        "GROUP BY SearchTable.ArticleNodeId",
                        "PIVOT [ProductPart] & '_' & [Category];");
                }
            }

            public static string CheckLangDepInfosForLanguage {
                // The grouping yields at most one row, so the scalar is a count or nothing;
                // IsLangIdInDatabase treats nothing or zero as unknown.
                get { return "SELECT Count(LanguageDependentInfo.ID) FROM LanguageDependentInfo GROUP BY LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.LanguageID HAVING (((LanguageDependentInfo.LanguageDependentInfoTypeID)=1) AND ((LanguageDependentInfo.LanguageID)=[langId]));"; }
            }

            public static string CheckSearchTableForLanguage {
                // Counts a language's Article LDC rows, so IsLangIdInSearchTable sees a language
                // only once such an entry was written.
                get { return "SELECT Count(SearchTable.ArticleNodeId) FROM SearchTable GROUP BY SearchTable.LanguageId, SearchTable.Category, SearchTable.ProductPart HAVING (((SearchTable.LanguageId)=[langId]) AND ((SearchTable.Category)='LDC') AND ((SearchTable.ProductPart)='Article'));"; }
            }

            public static string GetUsedLanguages {
                // Every language that has infos of type 1, as CheckLangDepInfosForLanguage accepts it.
                get { return "SELECT LanguageDependentInfo.LanguageID FROM LanguageDependentInfo GROUP BY LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.LanguageID HAVING (((LanguageDependentInfo.LanguageDependentInfoTypeID)=1));"; }
            }

        }
    }
}
