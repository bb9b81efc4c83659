namespace SearchTableWorks {
    using System;
    using System.Data.OleDb;
    using Dial.Data.OleDatabases;

    /// <summary>
    /// One row of the search table: an article, language, product part and category, with a text,
    /// a number or an id as value, and the id of the node that supplied the value.
    /// </summary>
    public class SearchTableEntry {

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchTableEntry"/> class.
        /// </summary>
        /// <param name="articleNodeId">The article node id.</param>
        /// <param name="langId">The LCID.</param>
        /// <param name="part">The product part.</param>
        /// <param name="category">The search category.</param>
        /// <param name="value">The value: a string, a double or an int.</param>
        /// <param name="parentId">The id of the node that supplied the value.</param>
        public SearchTableEntry(int articleNodeId, int langId, ProductParts part, SearchCategories category, object value, int parentId) {
            this.ArticleNodeId = articleNodeId;
            this.LangId = langId;
            this.Part = part;
            this.Category = category;
            this.Value = value;
            this.ParentId = parentId;
        }

        public int ArticleNodeId { get; private set; }

        public int LangId { get; private set; }

        public ProductParts Part { get; private set; }

        public SearchCategories Category { get; private set; }

        /// <summary>
        /// Gets or sets the value; its runtime type picks the column it is stored in.
        /// </summary>
        public object Value { get; set; }

        public int ParentId { get; private set; }

        /// <summary>
        /// Gets whether the entry has no value or an empty text.
        /// </summary>
        public bool IsNullOrEmpty {
            get { return this.Value == null || this.Value is DBNull || (this.Value as string) == string.Empty; }
        }

        /// <summary>
        /// Gives the parameters of SQLCommands.InsertSearchTableEntry, in its order: a string value
        /// goes to Value, a double to NumericValue and an int to Id, and the other two are null.
        /// </summary>
        public OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> ToParamCollection() {
            return new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> {
                new OleDatabaseCommandParameter("ArtId:", OleDbType.Integer, this.ArticleNodeId),
                new OleDatabaseCommandParameter("LangId:", OleDbType.Integer, this.LangId),
                new OleDatabaseCommandParameter("ProdPart:", OleDbType.VarWChar, this.Part.ToString()),
                new OleDatabaseCommandParameter("Cat:", OleDbType.VarWChar, this.Category.ToString()),
                new OleDatabaseCommandParameter("Val:", OleDbType.LongVarWChar, this.Value is string ? this.Value : DBNull.Value),
                new OleDatabaseCommandParameter("NumVal:", OleDbType.Double, this.Value is double ? this.Value : DBNull.Value),
                new OleDatabaseCommandParameter("IdVal:", OleDbType.Integer, this.Value is int ? this.Value : DBNull.Value),
                new OleDatabaseCommandParameter("Parent:", OleDbType.Integer, this.ParentId)
            };
        }

        /// <summary>
        /// Two entries are equal when all their contents are.
        /// </summary>
        public override bool Equals(object obj) {
            SearchTableEntry other = obj as SearchTableEntry;
            return other != null && other.ArticleNodeId == this.ArticleNodeId && other.LangId == this.LangId &&
                other.Part == this.Part && other.Category == this.Category && Equals(other.Value, this.Value) &&
                other.ParentId == this.ParentId;
        }

        public override int GetHashCode() {
            return this.ArticleNodeId ^ (this.LangId << 8) ^ ((int)this.Part << 16) ^ ((int)this.Category << 20) ^ (this.Value == null ? 0 : this.Value.GetHashCode()) ^ this.ParentId;
        }
    }
}
