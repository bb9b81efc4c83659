namespace SearchTableWorks
{
    /// <summary>
    /// DCTables, that are part  of a product
    /// </summary>
    public enum ProductParts
    {
        /// <summary>
        /// Product to search for and return as search result
        /// </summary>
        Article,

        /// <summary>
        /// luminaire, if article is lamp
        /// </summary>
        LuminaireCase,

        /// <summary>
        /// Leo classes
        /// </summary>
        Leo,

        /// <summary>
        /// equipment product
        /// </summary>
        Equipment,

        /// <summary>
        /// lamp product
        /// </summary>
        Lamp,

        /// <summary>
        /// Group 1
        /// </summary>
        Group1,

        /// <summary>
        /// Group2
        /// </summary>
        Group2,

        /// <summary>
        /// Group3
        /// </summary>
        Group3,

        /// <summary>
        /// Group4
        /// </summary>
        Group4,

        /// <summary>
        /// Group5
        /// </summary>
        Group5,

        /// <summary>
        /// Group6
        /// </summary>
        Group6,

        /// <summary>
        /// Group7
        /// </summary>
        Group7,

        /// <summary>
        /// Group8
        /// </summary>
        Group8,

        /// <summary>
        /// Group9
        /// </summary>
        Group9,

        /// <summary>
        /// Group10
        /// </summary>
        Group10,

        /// <summary>
        /// None
        /// </summary>
        None
    }
}
