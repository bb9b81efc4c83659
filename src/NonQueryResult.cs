namespace SearchTableWorks
{
    /// <summary>
    /// SQL Non Query Results
    /// </summary>
    public enum NonQueryResult
    {
        /// <summary>
        /// The action failed
        /// </summary>
        FAIL = 0,

        /// <summary>
        /// The action succeeded
        /// </summary>
        SUCCESS = 1,

        /// <summary>
        /// Nothing had to be done
        /// </summary>
        NOACTION = 2,

        /// <summary>
        /// The action succeeded, but something is worth a look
        /// </summary>
        WARNING = 3
    }
}
