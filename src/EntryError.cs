namespace SearchTableWorks {
    using System;

    /// <summary>
    /// An error logged while building the search table, for one article, language, part and
    /// category.
    /// </summary>
    public class EntryError {

        /// <summary>
        /// Initializes a new instance of the <see cref="EntryError"/> class.
        /// </summary>
        public EntryError(int articleNodeId, int langId, SearchCategories category, ProductParts part, Exception exception, string message, string internalIdentifier) {
            this.ArticleNodeId = articleNodeId;
            this.LangId = langId;
            this.Category = category;
            this.Part = part;
            this.Exception = exception;
            this.Message = message;
            this.InternalIdentifier = internalIdentifier;
        }

        public int ArticleNodeId { get; private set; }

        public int LangId { get; private set; }

        public SearchCategories Category { get; private set; }

        public ProductParts Part { get; private set; }

        public Exception Exception { get; private set; }

        public string Message { get; private set; }

        public string InternalIdentifier { get; private set; }
    }
}
