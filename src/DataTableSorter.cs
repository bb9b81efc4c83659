namespace SearchTableWorks {
    using System.Data;

    /// <summary>
    /// Sorts a DataTable.
    /// </summary>
    public static class DataTableSorter {

        /// <summary>
        /// Replaces the table by a copy sorted by the given order, e.g. "Article_Name DESC"; a null
        /// table or an empty order leaves the table as it is.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="orderBy">The order, in DataView.Sort syntax.</param>
        /// <param name="caseSensitive">if set to <c>true</c> texts are compared case-sensitively.</param>
        public static void Sort(ref DataTable table, string orderBy, bool caseSensitive) {
            if (table == null || string.IsNullOrEmpty(orderBy)) {
                return;
            }

            table.CaseSensitive = caseSensitive;
            DataView view = new DataView(table) { Sort = orderBy };
            table = view.ToTable();
        }
    }
}
