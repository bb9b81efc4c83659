namespace SearchTableWorks
{
    /// <summary>
    /// SQL Select Query Results
    /// </summary>
    public enum QueryResult
    {
        /// <summary>
        /// Error occoured
        /// </summary>
        ERROR = 0,

        /// <summary>
        /// SUCCESS query 
        /// </summary>
        SUCCESS = 1,

        /// <summary>
        /// No results to the query
        /// </summary>
        NONE = 2
    }
}
