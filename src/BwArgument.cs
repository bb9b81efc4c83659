/*
 * Bundles into one object the article ids, part and category pairs, language ids and a flag for a
 * SearchTableManager build, set once in the constructor.
 */
namespace SearchTableWorks {
    using System.Collections.Generic;

    public partial class SearchTableManager {
        /// <summary>
        /// What the background build works on.
        /// </summary>
        private class BwArgument {

            /// <summary>
            /// Keeps the given references and does not copy them, so later changes the caller makes
            /// to these lists show here, and langIds stays unevaluated until it is enumerated.
            /// </summary>
            public BwArgument(List<int> articleIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, IEnumerable<int> langIds, bool nagMode) {
                this.IDList = articleIds;
                this.InfoList = infosToUse;
                this.LangIdList = langIds;
                this.NagMode = nagMode;
            }

            public List<int> IDList { get; private set; }

            public List<KeyValuePair<ProductParts, SearchCategories>> InfoList { get; private set; }

            public IEnumerable<int> LangIdList { get; private set; }

            public bool NagMode { get; private set; }
        }
    }
}
