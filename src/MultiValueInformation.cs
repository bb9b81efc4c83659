namespace SearchTableWorks {

    /// <summary>
    /// Names a part and category whose different values are joined in one pivot cell, with a
    /// delimiter, up to a number of joins.
    /// </summary>
    public class MultiValueInformation {

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiValueInformation"/> class.
        /// </summary>
        /// <param name="productPart">The product part.</param>
        /// <param name="searchCategory">The search category.</param>
        /// <param name="delimiter">The delimiter put between two values.</param>
        /// <param name="maxPrintedItems">How many values may be joined to the first one.</param>
        public MultiValueInformation(ProductParts productPart, SearchCategories searchCategory, string delimiter, int maxPrintedItems) {
            this.ProductPart = productPart;
            this.SearchCategory = searchCategory;
            this.Delimiter = delimiter;
            this.MaxPrintedItems = maxPrintedItems;
        }

        public ProductParts ProductPart { get; private set; }

        public SearchCategories SearchCategory { get; private set; }

        public string Delimiter { get; private set; }

        public int MaxPrintedItems { get; private set; }

        /// <summary>
        /// Gets or sets how many values have been joined so far.
        /// </summary>
        public int PrintedItems { get; set; }

        /// <summary>
        /// Gets whether one more value may be joined.
        /// </summary>
        public bool CanBePrinted {
            get { return this.PrintedItems < this.MaxPrintedItems; }
        }
    }
}
