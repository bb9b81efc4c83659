/*
 * Builds and queries a flat search table of article attributes in an Access database, with rows of
 * article, language, product part, category and value, and keeps a zipped XML copy of each
 * language's rows next to the database file. A build prepares the table on the calling thread,
 * then a BackgroundWorker loads each article from the structure database, turns it into
 * SearchTableEntry rows in WriteArticleInSearchTable, and at the end rewrites the zip of every
 * used language. The query methods work on m_Table, the cached rows of one language, and reload it
 * whenever LangId differs from the language asked for. Outcomes travel as QueryResult or
 * NonQueryResult values, with details of failed entries collected in Errors.
 */
namespace SearchTableWorks {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Dial.Data.OleDatabases;
    using Structure;
    using ZipDeCompressor;
    using File = Structure.File;

    public partial class SearchTableManager : IDisposable {

        /// <summary>
        /// Table name for the DDL in CreateSearchTableStructure; the SQL texts spell the same name
        /// literally, so the two must change together.
        /// </summary>
        private const string _searchTableDBName = "SearchTable";

        /// <summary>
        /// Given to the cached DataTable before it is written, so schema and data carry a
        /// per-language table name; lcid 7 gives 'SearchTable7'.
        /// </summary>
        private const string _searchTableName = "SearchTable{0}"; //0 => LCID
        /// <summary>
        /// The writer puts the schema and data files in the temp folder and the reader looks for
        /// them under the same names in the database folder after unzipping, so these names tie the
        /// two together.
        /// </summary>
        private const string _xmlSchemaFileName = "SearchTableSchema({0}).xml"; //0 => LCID
        private const string _xmlTableFileName = "SearchTable({0}).xml"; //0 => LCID
        /// <summary>
        /// The zip sits in the database's folder; for lcid 7 it is named 'SearchTable(7).zip'.
        /// </summary>
        private const string _zipFileName = "SearchTable({0}).zip"; //0 => LCID

        /// <summary>
        /// One worker per manager; RunWorkerAsync throws while it is still busy, so a second build
        /// may start only after OnFinished of the first.
        /// </summary>
        private readonly BackgroundWorker m_BW;
        /// <summary>
        /// Name and Access type of each column in table order; CreateTable turns them into CREATE
        /// TABLE, and the names must match the SQL texts and the column names the in-memory code
        /// reads.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _searchTableFields;

        /// <summary>
        /// Shared connection used by the background build and by the query methods; most callers
        /// note whether it was already open and restore that state afterwards. The methods that
        /// use it or m_Table while a build may run lock the manager
        /// (MethodImplOptions.Synchronized), so the two threads take turns.
        /// </summary>
        private readonly OleDatabaseAccess m_DBA;

        /// <summary>
        /// Used to open connections and, through its folder, to place the zip files.
        /// </summary>
        private string m_DbPath;

        /// <summary>
        /// Rows of one language only, the one LangId names (-1 when none is marked loaded);
        /// PreFilterDbTable and ReadLanguageDependendXmlTable replace it as a whole rather than
        /// merging into it.
        /// </summary>
        private DataTable m_Table;

        /// <summary>
        /// Created on the first recorded error and never cleared by this class, so Errors is null
        /// before any error and afterwards collects the errors of every build run on this instance.
        /// </summary>
        private List<EntryError> m_Errors;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchTableManager"/> class.
        /// </summary>
        /// <param name="path">Represents the path to the Access 2007 file.</param>
        /// <param name="passwd">The password of the Access 2007 file.</param>
        public SearchTableManager(string path, string passwd)
            : this() {
            // this() has already run the parameterless constructor, so the worker and its handlers
            // exist before the database fields are set here.
            this.m_DbPath = path;
            this.m_Passwd = passwd;
            // m_DBA is readonly and assigned only in this constructor; an instance made with the
            // parameterless one has no m_DBA, so only this constructor yields a manager whose
            // m_DBA-based methods can run.
            this.m_DBA = new OleDatabaseAccess(this.m_DbPath, this.m_Passwd);
            // Value is MEMO so long texts fit, NumericValue is DOUBLE, and the remaining columns
            // are INT.
            this._searchTableFields = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("ArticleNodeId", "INT"),
                new KeyValuePair<string, string>("LanguageId", "INT"),
                new KeyValuePair<string, string>("ProductPart", "VARCHAR(255)"),
                new KeyValuePair<string, string>("Category", "VARCHAR(255)"),
                new KeyValuePair<string, string>("Value", "MEMO"),
                new KeyValuePair<string, string>("NumericValue", "DOUBLE"),
                new KeyValuePair<string, string>("Id", "INT"),
                new KeyValuePair<string, string>("ParentId", "INT")
            };
        }

        /// <summary>
        /// Paired with m_DbPath by DoesTableExist and IsTableEmpty, which open their own
        /// connections rather than using m_DBA.
        /// </summary>
        private string m_Passwd = string.Empty;

        /// <summary>
        /// Lamp geometries by lamp node id, filled while articles are written and never emptied, so
        /// a lamp used by many articles is loaded from the structure database once per manager and
        /// later builds reuse the version first loaded.
        /// </summary>
        private Hashtable m_LampCache = new Hashtable();
        /// <summary>
        /// Mounting type names under a 'type:DialDefined:language' key, filled by
        /// GetValueFromMountingNode and likewise kept for the life of the manager.
        /// </summary>
        private Hashtable m_MountingTypeNameCache = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchTableManager"/> class.
        /// </summary>
        public SearchTableManager() {
            // Starts empty, so GetArticleInfoTable joins no values in a cell until a caller adds
            // criteria to this list.
            this.MultipleValueCriteria = new List<MultiValueInformation>();

            // Both flags are needed: ReportProgress in m_BW_DoWork and CancelAsync in
            // CancelSearchTableCreation throw InvalidOperationException when their flag is off.
            this.m_BW = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // ProgressChanged and RunWorkerCompleted come back on the thread that started the
            // worker when it has a synchronization context, such as a WinForms UI thread, and are
            // forwarded from there to OnProgressChanged and OnFinished.
            this.m_BW.DoWork += this.m_BW_DoWork;
            this.m_BW.ProgressChanged += this.m_BW_ProgressChanged;
            this.m_BW.RunWorkerCompleted += this.m_BW_RunWorkerCompleted;
        }

        /// <summary>
        /// Occurs when the work is done. 
        /// The e.Result can be casted to NonQueryResult
        /// </summary>
        [Description("is called when the work is done. The e.Result can be casted to NonQueryResult")]
        public event RunWorkerCompletedEventHandler OnFinished;

        /// <summary>
        /// Occurs when the progress of the thread changes. 
        /// </summary>
        [Description("reports the process percentage of creating the SearchTable")]
        public event ProgressChangedEventHandler OnProgressChanged;

        /// <summary>
        /// Gets or sets the db path.
        /// </summary>
        /// <value>The db path.</value>
        public string DbPath {
            get { return this.m_DbPath; }
            // Changing the path moves where zips are read and written and which file
            // DoesTableExist, IsTableEmpty and the structure DBA objects open, while m_DBA keeps
            // the file it was created with.
            set { this.m_DbPath = value; }
        }

        /// <summary>
        /// Gets or sets the passwd.
        /// </summary>
        /// <value>The passwd.</value>
        public string Passwd {
            get { return this.m_Passwd; }
            // Read only by DoesTableExist and IsTableEmpty; m_DBA keeps the password given to the
            // constructor.
            set { this.m_Passwd = value; }
        }

        /// <summary>
        /// Gets the LCID.
        /// </summary>
        /// <value>The LCID.</value>
        public int LangId {
            // Set only by PreFilterDbTable and ReadLanguageDependendXmlTable; -1 means no language
            // is loaded, so the next query for any real language reloads.
            get;
            private set;
        }

        /// <summary>
        /// Gets the errors collected while building the search table.
        /// </summary>
        public List<EntryError> Errors {
            get { return this.m_Errors; }
        }

        /// <summary>
        /// Gets the criteria that may hold multiple values in one column.
        /// </summary>
        public List<MultiValueInformation> MultipleValueCriteria {
            // The list object is fixed, so callers add or remove criteria in place;
            // GetArticleInfoTable resets PrintedItems of each criterion it uses at the start of
            // every pivot.
            get;
            private set;
        }

        /// <summary>
        /// Gets the currently loaded search table.
        /// </summary>
        public DataTable SearchTable {
            // Returns the cached table itself, not a copy as GetSearchTableFromDb does, so a
            // caller's changes show up in later pivots and searches, and after a reload the caller
            // still holds the old table.
            get { return this.m_Table; }
        }

        #region Building

        /// <summary>
        /// Sets the table versioning entries for the SearchTable.
        /// </summary>
        public void SetDatabaseStatus() {
            // Writes two _DatabaseStatus rows: DBTimeStamp with the current UTC ticks and DBType
            // with 'Catalogue'. Unlike the other database methods here it neither opens nor closes
            // m_DBA.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            // Ticks count 100-nanosecond intervals and are stored as BigInt, so a later build
            // writes a larger stamp as long as the clock moves forward.
            parameters.Add(new OleDatabaseCommandParameter("Value:", OleDbType.BigInt, DateTime.UtcNow.Ticks));
            parameters.Add(new OleDatabaseCommandParameter("Property:", OleDbType.VarWChar, "DBTimeStamp"));

            // An UPDATE that touches no row means the property row is missing, so it is inserted;
            // both statements share the collection because they use the same two parameter names.
            if (this.m_DBA.ExecuteDBNonQuery("UPDATE _DatabaseStatus SET [Value]=[Value:] WHERE Property=[Property:]", parameters, false) < 1) {
                this.m_DBA.ExecuteDBNonQuery("INSERT INTO _DatabaseStatus ([Value], [Property]) VALUES ([Value:], [Property:])", parameters, false);
            }
    
            // A new collection for the second property, so the DBTimeStamp values are not sent
            // again.
            parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            parameters.Add(new OleDatabaseCommandParameter("Value:", OleDbType.VarWChar, "Catalogue"));
            parameters.Add(new OleDatabaseCommandParameter("Property:", OleDbType.VarWChar, "DBType"));

            if (this.m_DBA.ExecuteDBNonQuery("UPDATE _DatabaseStatus SET [Value]=[Value:] WHERE Property=[Property:]", parameters, false) < 1) {
                this.m_DBA.ExecuteDBNonQuery("INSERT INTO _DatabaseStatus ([Value], [Property]) VALUES ([Value:], [Property:])", parameters, false);
            }
        }

        /// <summary>
        /// Builds the search table in database async.
        /// </summary>
        /// <param name="langIds">The language ids to use.</param>
        /// <param name="infosToUse">The infos to use.</param>
        /// <param name="articleIds">The article ids.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="alwaysRefill">if set to <c>true</c> [always refill].</param>
        /// <returns>The result of the action.</returns>
        public NonQueryResult BuildSearchTableInDb(IEnumerable<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, List<int> articleIds, bool overwrite, bool alwaysRefill) {
            // With nagMode false, CheckIfLanguagesOK only reports a missing default language or
            // the lack of any supported language.
            return this.BuildSearchTableInDb(langIds, infosToUse, articleIds, overwrite, alwaysRefill, false);
        }
        
        /// <summary>
        /// Builds the search table in database.
        /// </summary>
        /// <param name="langIds">The language ids to use.</param>
        /// <param name="infosToUse">The infos to use.</param>
        /// <param name="articleIds">The article ids.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="alwaysRefill">if set to <c>true</c> [always refill].</param>
        /// <param name="nagMode">if set to <c>true</c> [nag mode].</param>
        /// <returns>The result of the action.</returns>
        public NonQueryResult BuildSearchTableInDb(IEnumerable<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, List<int> articleIds, bool overwrite, bool alwaysRefill, bool nagMode) {
            // The three lists are required; an empty articleIds still passes here and, if the
            // worker starts, ends the build with FAIL.
            if (langIds == null) {
                throw new ArgumentNullException("langIds");
            }

            if (infosToUse == null) {
                throw new ArgumentNullException("infosToUse");
            }

            if (articleIds == null) {
                throw new ArgumentNullException("articleIds");
            }

            // When this call opens m_DBA it leaves it open for the worker; m_BW_RunWorkerCompleted
            // closes it at the end of every path, including the direct calls below.
            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            NonQueryResult result = NonQueryResult.NOACTION;
            if (!wasAlreadyOpen) {
                this.m_DBA.OpenDBConnection();
            }

            // If opening failed, result is still NOACTION, which is both returned and handed to
            // the completion handler.
            if (this.m_DBA.State == ConnectionState.Open) {
                // Returns SUCCESS only when the table was just created and indexed; with overwrite
                // false and the table already present it returns NOACTION and changes nothing.
                result = this.CreateSearchTableStructure(overwrite);
                // Worked cases: overwrite true rebuilds from an empty new table; overwrite false
                // on a database without the table creates and fills it; overwrite false with an
                // existing table starts the worker only when alwaysRefill or an update turns the
                // result into the SUCCESS of DeleteEntries, otherwise NOACTION stops here without
                // writing anything.
                if (!overwrite && result != NonQueryResult.FAIL) {
                    // m_IsUpdate stays true after the first UpdateSearchTableInDB call, so every
                    // later build on this instance also deletes the rows of its ids first.
                    if (alwaysRefill || this.m_IsUpdate) {
                        // The delete result replaces that of the structure step, so its SUCCESS is
                        // what starts the worker on an existing table.
                        result = this.DeleteEntries(articleIds);
                    }
                }
                
                // RunWorkerAsync returns at once, so SUCCESS here only means the build started;
                // the final outcome arrives through OnFinished. Any other result skips the worker.
                if (result == NonQueryResult.SUCCESS) {                                        
                    this.m_BW.RunWorkerAsync(new BwArgument(articleIds, infosToUse, langIds, nagMode));                    
                } else {
                    // The completion handler is called directly on the calling thread with the
                    // result as e.Result, so OnFinished fires on this path too and m_DBA gets
                    // closed.
                    this.m_BW_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(result, null, false));
                }
            } else {
                this.m_BW_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(result, null, false));
            }

            return result;
        }

        /// <summary>
        /// Builds the search table in database.
        /// </summary>
        /// <param name="langIds">The language ids to use.</param>
        /// <param name="infosToUse">The infos to use.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="alwaysRefill">if set to <c>true</c> [always refill].</param>
        public NonQueryResult BuildSearchTableInDb(IEnumerable<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, bool overwrite, bool alwaysRefill) {
            // Same as the next overload with nagMode false.
            return BuildSearchTableInDb(langIds, infosToUse, overwrite, alwaysRefill, false);
        }

        /// <summary>
        /// Builds the search table in database.
        /// </summary>
        /// <param name="langIds">The language ids to use.</param>
        /// <param name="infosToUse">The infos to use.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="alwaysRefill">if set to <c>true</c> [always refill].</param>
        /// <param name="nagMode">if set to <c>true</c> [nag mode].</param>
        public NonQueryResult BuildSearchTableInDb(IEnumerable<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, bool overwrite, bool alwaysRefill, bool nagMode) {
            List<int> ids;
            // All article node ids whose status is not Deleted, read through a DBA of its own.
            QueryResult r = this.GetArticleNodeIdListForTableBuilding(out ids);

            switch (r) {
                case QueryResult.SUCCESS:
                    // With every non-deleted article as id list, the six-argument overload's
                    // result is returned as is.
                    return this.BuildSearchTableInDb(langIds, infosToUse, ids, overwrite, alwaysRefill, nagMode);
                // NONE and ERROR mean the id query failed, so it becomes FAIL, and the completion
                // event is raised as on the other paths.
                case QueryResult.NONE:
                default:
                    this.m_BW_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(NonQueryResult.FAIL, null, false));
                    return NonQueryResult.FAIL;
            }
        }

        /// <summary>
        /// Set by UpdateSearchTableInDB and never reset; BuildSearchTableInDb then deletes the
        /// existing rows of its ids before writing them again.
        /// </summary>
        private bool m_IsUpdate;

        /// <summary>
        /// Gets a value indicating whether the instance is update.
        /// </summary>
        /// <value><c>true</c> if the instance is update; otherwise, <c>false</c>.</value>
        public bool IsUpdate {
            get { return this.m_IsUpdate; }
        }

        /// <summary>
        /// Updates the search table.
        /// </summary>
        /// <param name="langIds">The language ids.</param>
        /// <param name="infosToUse">The infos to use.</param>
        /// <param name="deleteList">The delete list.</param>
        /// <param name="changeList">The change list.</param>
        /// <param name="addList">The add list.</param>
        public NonQueryResult UpdateSearchTableInDB(IEnumerable<int> langIds, List<KeyValuePair<ProductParts, SearchCategories>> infosToUse, List<int> deleteList, List<int> changeList, List<int> addList) {
            // Set before building so BuildSearchTableInDb deletes and rewrites the rows of the ids
            // it gets; with an existing table, overwrite false and alwaysRefill false it would
            // otherwise stop with NOACTION.
            this.m_IsUpdate = true;
            // Removes the rows of deleted articles right away; its result is not checked, and it
            // opens and closes m_DBA itself when the connection is closed.
            this.DeleteEntries(deleteList);
            // Changed articles are treated like added ones: their old rows are deleted and written
            // again. AddRange extends the caller's addList in place, e.g. addList [5] with
            // changeList [8] becomes [5, 8].
            addList.AddRange(changeList);
            // overwrite false keeps the table, and alwaysRefill false is enough because m_IsUpdate
            // already forces the delete of these ids.
            return this.BuildSearchTableInDb(langIds, infosToUse, addList, false, false, false);
        }

        #endregion

        #region Querying

        /// <summary>
        /// Does the table exist.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>If the table exists.</returns>
        public bool DoesTableExist(string tableName) {
            DataTable t = null;
            // A connection of its own from path and password, independent of m_DBA's state, closed
            // in finally even when opening failed.
            OleDatabaseConnection conn = new OleDatabaseConnection(this.m_DbPath, this.m_Passwd);
            try {
                conn.Open();

                if (conn.State == ConnectionState.Open) {
                    // The OLE DB Tables schema rowset takes catalog, schema, table name and table
                    // type as restrictions; 'TABLE' limits the match to ordinary tables, so an
                    // existing one yields a row.
                    t = conn.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, tableName, "TABLE" });
                }
            } catch {
            } finally {
                conn.Close();
            }
            
            // Any exception is swallowed, so a connection that cannot be opened reads as 'table
            // does not exist'.
            return t != null && t.Rows.Count > 0;
        }

        /// <summary>
        /// Determines whether the table is empty.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>If the table is empty.</returns>
        public bool IsTableEmpty(string tableName) {
            // Starts as true, so a failure or a result that is not a DataTable reports the table
            // as empty.
            bool retVal = true;
            OleDatabaseConnection conn = new OleDatabaseConnection(this.m_DbPath, this.m_Passwd);
            try {
                conn.Open();
                if (conn.State == ConnectionState.Open) {
                    // This count query always returns exactly one row, holding the count.
                    string query = string.Format("SELECT COUNT(*) FROM [{0}];", tableName);
                    // The table name is written into the SQL text in brackets rather than bound,
                    // since parameters stand for values, not identifiers.
                    using (OleDatabaseCommand comm = new OleDatabaseCommand(conn.Reference, query)) {

                        object result = comm.Execute();

                        if (result is DataTable) {
                            // Convert.ToInt32 accepts whatever numeric type the provider returns
                            // for the count; the table counts as empty exactly when it is 0.
                            retVal = Convert.ToInt32((result as DataTable).Rows[0][0]) == 0;
                        }
                    }
                }
            } catch {
                // Any error, including a missing table, counts as empty.
                retVal = true;
            } finally {
                conn.Close();
            }
            return retVal;
        }

        /// <summary>
        /// Determines whether [is lang id in database] [the specified lcid].
        /// </summary>
        /// <param name="lcid">The LCID.</param>
        /// <returns>
        /// 	<c>true</c> if [is lang id in database] [the specified lcid]; otherwise, <c>false</c>.
        /// </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool IsLangIdInDatabase(int lcid) {
            bool retVal = false;
            // Opens m_DBA only if needed and closes it in finally only if this call opened it,
            // leaving a caller's open connection open.
            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            if (!wasAlreadyOpen) {
                this.m_DBA.OpenDBConnection();
            }
            try {
                if (this.m_DBA.State == ConnectionState.Open) {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        { new OleDatabaseCommandParameter("langId", OleDbType.Integer, lcid) };

                    // The parameter named 'langId' fills the [langId] placeholder; when the
                    // language has no type-1 infos the query yields no row, so result may be null.
                    var result = this.m_DBA.ExecuteScalarDBQuery(SQLCommands.CheckLangDepInfosForLanguage, parameters, false);

                    // The (int) unboxing requires the scalar to be a boxed Int32; a value of
                    // another type throws and the catch returns false.
                    if (result != null && (int)result > 0) {
                        retVal = true;
                    }
                }
            } catch {
                retVal = false;
            } finally {
                if (!wasAlreadyOpen) {
                    this.m_DBA.CloseDBConnection();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Determines whether [is lang id in search table] [the specified lcid].
        /// </summary>
        /// <param name="lcid">The LCID.</param>
        /// <returns>
        /// 	<c>true</c> if [is lang id in search table] [the specified lcid]; otherwise, <c>false</c>.
        /// </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool IsLangIdInSearchTable(int lcid) {
            bool retVal = false;
            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            if (!wasAlreadyOpen) {
                this.m_DBA.OpenDBConnection();
            }
            try {
                if (this.m_DBA.State == ConnectionState.Open) {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        { new OleDatabaseCommandParameter("langId", OleDbType.Integer, lcid) };

                    // Same pattern as IsLangIdInDatabase over SearchTable: a language counts as
                    // present only if at least one Article LDC row exists for it.
                    var result = this.m_DBA.ExecuteScalarDBQuery(SQLCommands.CheckSearchTableForLanguage, parameters, false);

                    if (result != null && (int)result > 0) {
                        retVal = true;
                    }
                }
            } catch {
                retVal = false;
            } finally {
                if (!wasAlreadyOpen) {
                    this.m_DBA.CloseDBConnection();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the article info table as pivot.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table) {
            // A null filter means every article; the cached rows are reused when they already hold
            // langId.
            return GetArticleInfoTable(langId, out table, null);
        }

        /// <summary>
        /// Gets the article info table as pivot, reloading the stored search table.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        public QueryResult GetNewArticleInfoTable(int langId, out DataTable table) {
            // overrideExisting true reloads even the cached language; the zip is still preferred
            // over the database.
            return GetArticleInfoTable(langId, out table, null, true);
        }

        /// <summary>
        /// Gets the article info table as pivot.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        /// <param name="filteredArticleIds">The filtered article ids.</param>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds) {
            return this.GetArticleInfoTable(langId, out table, filteredArticleIds, false);
        }

        /// <summary>
        /// Gets the article info table as pivot.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        /// <param name="filteredArticleIds">The filtered article ids.</param>
        /// <param name="overrideExisting">if set to <c>true</c> [override existing].</param>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds, bool overrideExisting) {
            // With infoList null only the four fixed columns are built, filled through the default
            // Article/ID pair set further down.
            return GetArticleInfoTable(langId, out table, filteredArticleIds, overrideExisting, null);
        }

        /// <summary>
        /// Gets the article info table as pivot.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        /// <param name="filteredArticleIds">The filtered article ids.</param>
        /// <param name="overrideExisting">if set to <c>true</c> [override existing].</param>
        /// <param name="infoList">The info list to use.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds, bool overrideExisting, List<KeyValuePair<ProductParts, SearchCategories>> infoList) {
            // Builds the pivot in memory from m_Table, not with the crosstab SQL: one row per
            // matching article and one column per requested part and category, each cell holding a
            // text, a number or an id.
            QueryResult result = QueryResult.SUCCESS;

            table = null;
            // Reloads when nothing is cached, when asked, or for another language. An existing zip
            // is preferred, so rows added to the database after it was written are seen only once
            // a build rewrites the zip or the zip cannot be read.
            if (this.m_Table == null || overrideExisting || this.LangId != langId) {
                if (!this.ReadLanguageDependendXmlTable(langId)) {
                    // Runs only when the zip fails; ReadLanguageDependendXmlTable has then already
                    // replaced m_Table, so the database load decides what is cached.
                    result = this.PreFilterDbTable(langId);
                }
            }

            // ERROR (no rows or an exception) and NONE (m_DBA could not be opened) both return
            // here with table null.
            if (result != QueryResult.SUCCESS) {
                return result;
            }

            List<int> ids;
            bool checkAll = false;
            // An empty non-null list yields the columns and no rows, while null means every
            // article.
            if (filteredArticleIds != null) {
                ids = filteredArticleIds;
                result = QueryResult.SUCCESS;
            } else {
                checkAll = true;
                ids = new List<int>();
            }

            List<string> productParts = new List<string>();
            List<string> categories = new List<string>();

            if (result == QueryResult.SUCCESS) {
                // Columns added without a type hold strings, so numbers and ids arrive as text,
                // and a cell not yet set reads as DBNull, not as a string, which sends the first
                // value of any column to the plain assignment below.
                table = new DataTable();
                // The id and three fixed article columns exist whatever infoList asks for.
                table.Columns.Add("ArticleNodeId");
                table.Columns.Add("Article_LDC");
                table.Columns.Add("Article_DescriptionId");
                table.Columns.Add("Article_Picture");
                // The default Article/ID pair adds no column, since Article_ID is skipped below,
                // but puts 'Article' into the accepted parts, without which the fixed Article
                // columns would stay empty; a caller's list without any Article pair leaves them
                // empty.
                if (infoList == null) {
                    infoList = new List<KeyValuePair<ProductParts, SearchCategories>>();
                    infoList.Add(new KeyValuePair<ProductParts, SearchCategories>(ProductParts.Article, SearchCategories.ID));
                }

                // Criteria keyed like the columns, e.g. part Lamp and category Name give
                // 'Lamp_Name'; when two criteria share a key the first one is used.
                Dictionary<string, MultiValueInformation> multiValueDictionary = new Dictionary<string, MultiValueInformation>();

                if (this.MultipleValueCriteria != null) {
                    foreach (var item in this.MultipleValueCriteria) {
                        string key = string.Format("{0}_{1}", item.ProductPart, item.SearchCategory);
                        if (!multiValueDictionary.ContainsKey(key)) {
                            // PrintedItems counts the values appended in this call, so it starts
                            // at 0 before CanBePrinted is consulted below.
                            item.PrintedItems = 0;
                            multiValueDictionary.Add(key, item);
                        }
                    }
                }

                // Parts and categories are collected separately, so a source row passes when its
                // part and its category each occur in some pair. E.g. pairs Article/Name and
                // Lamp/Flux also let Lamp/Name rows through; they create the article's row but
                // fill no cell, since no Lamp_Name column exists.
                foreach (KeyValuePair<ProductParts, SearchCategories> pair in infoList) {
                    if (!productParts.Contains(pair.Key.ToString())) {
                        productParts.Add(pair.Key.ToString());
                    }

                    if (!categories.Contains(pair.Value.ToString())) {
                        categories.Add(pair.Value.ToString());
                    }

                    // Enum names build the column name, matching the part and category strings the
                    // rows hold, such as 'Article' and 'LDC'.
                    string columnName = string.Format("{0}_{1}", pair.Key, pair.Value);

                    // Article_ID is left out, compared ignoring case, and a pair repeated in
                    // infoList adds no second column.
                    if (string.Compare(columnName, "Article_ID", true) != 0 && !table.Columns.Contains(columnName)) {
                        table.Columns.Add(columnName);
                    }
                }

                //--- Manually added additional columns
                if (!categories.Contains("LDC")) {
                    categories.Add("LDC");
                }

                if (!categories.Contains("DescriptionId")) {
                    categories.Add("DescriptionId");
                }

                if (!categories.Contains("Picture")) {
                    categories.Add("Picture");
                }

                //--- End Manually added 

                if (m_Table == null) {
                    // The out table already has its columns here, so a caller gets a column-only
                    // table together with ERROR.
                    return QueryResult.ERROR;
                }

                // One pivot row per article however many source rows it has; rows are added in the
                // order articles first appear in m_Table, which is ArticleNodeId order after a
                // database load.
                Dictionary<int, DataRow> articleRows = new Dictionary<int, DataRow>();

                foreach (DataRow row in m_Table.Rows) {
                    if (productParts.Contains(row["ProductPart"].ToString()) && categories.Contains(row["Category"].ToString())) {
                        // The direct cast requires Int32 values; any other type throws out of this
                        // method, which catches nothing.
                        int artId = (int)row["ArticleNodeId"];
                        // ids.Contains is a linear search for each row, so a long filter list
                        // makes the loop cost grow with rows times ids.
                        if (checkAll || ids.Contains(artId)) {

                            DataRow tableRow;

                            // The row is created and added before the column check, so an article
                            // with only non-requested rows still gets a row of empty cells.
                            if (articleRows.ContainsKey(artId)) {
                                tableRow = articleRows[artId];
                            } else {
                                tableRow = table.NewRow();
                                tableRow["ArticleNodeId"] = artId;
                                table.Rows.Add(tableRow);
                                articleRows.Add(artId, tableRow);
                            }

                            // Built from the stored strings the same way as the column names
                            // above, so only requested combinations find a column.
                            string columnName = string.Format("{0}_{1}", row["ProductPart"], row["Category"]);
                            if (table.Columns.Contains(columnName)) {
                                // Text wins over a number, which wins over an id; unlike the
                                // crosstab's Is Not Null test, an empty text also falls through to
                                // the number.
                                if (!string.IsNullOrEmpty(row["Value"].ToString())) {
                                    // A different text is appended only for a column in
                                    // MultipleValueCriteria whose CanBePrinted allows it; e.g.
                                    // with delimiter ', ' the values 'A' then 'B' give 'A, B'. In
                                    // every other case the later row overwrites the cell, so the
                                    // last value read wins.
                                    if (tableRow[columnName] is string &&
                                        !string.IsNullOrEmpty(tableRow[columnName] as string) &&
                                        !string.Equals(tableRow[columnName] as string, row["Value"] as string) &&
                                        multiValueDictionary.ContainsKey(columnName) &&
                                        multiValueDictionary[columnName].CanBePrinted) {
                                        multiValueDictionary[columnName].PrintedItems++;
                                        tableRow[columnName] = string.Format("{0}{1}{2}", tableRow[columnName], multiValueDictionary[columnName].Delimiter, row["Value"]);
                                    } else {
                                        tableRow[columnName] = row["Value"];
                                    }
                                } else if (row["NumericValue"] != DBNull.Value) {
                                    // Stored in a string column, the number becomes its text form.
                                    tableRow[columnName] = row["NumericValue"];
                                } else {
                                    // An Id of DBNull leaves the cell empty.
                                    tableRow[columnName] = row["Id"];
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the article info table as pivot with order.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        /// <param name="filteredArticleIds">The filtered article ids.</param>
        /// <param name="overrideExisting">if set to <c>true</c> [override existing].</param>
        /// <param name="infoList">The info list.</param>
        /// <param name="orderBy">The order by.</param>
        public QueryResult GetArticleInfoTable(int langId, out DataTable table, List<int> filteredArticleIds, bool overrideExisting, List<KeyValuePair<ProductParts, SearchCategories>> infoList, string orderBy) {
            // The sort runs whatever the result, so DataTableSorter.Sort may get null or an empty
            // column-only table.
            QueryResult retVal = this.GetArticleInfoTable(langId, out table, filteredArticleIds, overrideExisting, infoList);
            DataTableSorter.Sort(ref table, orderBy, false);
            return retVal;
        }

        /// <summary>
        /// Gets the search table, built in db. Can take some time.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="table">The table.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public QueryResult GetSearchTableFromDb(int langId, out DataTable table) {
            QueryResult retVal = QueryResult.SUCCESS;
            // Reloads straight from the database, never from the zip, but only when nothing or
            // another language is cached; a cached table of this language is used as it is,
            // wherever it came from.
            if (this.m_Table == null || LangId != langId) {
                retVal = this.PreFilterDbTable(langId);
            }

            // Returns a copy, so the caller can change it without touching the cached table; no
            // table when none could be loaded.
            table = this.m_Table != null ? this.m_Table.Copy() : null;

            return retVal;
        }

        /// <summary>
        /// Gets the article node ids from search table.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="Entry">The Search Entry.</param>
        /// <param name="ArticleIds">The article ids (out).</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public QueryResult GetArticleNodeIdList(int langId, SearchTableEntry Entry, out List<int> ArticleIds) {
            ArticleIds = null;

            QueryResult retVal = QueryResult.SUCCESS;
            // Same reload rule as GetSearchTableFromDb: the database is read only when another or
            // no language is cached.
            if (this.m_Table == null || LangId != langId) {
                retVal = this.PreFilterDbTable(langId);
            }

            // Any reload failure returns with ArticleIds null.
            if (retVal != QueryResult.SUCCESS) {
                return retVal;
            }

            try {
                ArticleIds = new List<int>();
                string search;
                string sort;

                // Turns the entry into a Select filter on part, category and one typed value
                // column plus a matching sort; CreateSearchSortString shows how the value's type
                // picks the column.
                CreateSearchSortString(Entry, out search, out sort);

                // Runs on the cached rows, so rows written to the database since the last load are
                // not seen; a filter Select cannot parse throws and ends in ERROR with ArticleIds
                // null.
                var rows = this.m_Table.Select(search, sort);

                foreach (DataRow row in rows) {
                    int artId = (int)row["ArticleNodeId"];
                    // Each id appears once, at the position of its first matching row in sort
                    // order.
                    if (!ArticleIds.Contains(artId)) {
                        ArticleIds.Add(artId);
                    }
                }
                retVal = QueryResult.SUCCESS;
            } catch {
                ArticleIds = null;
                retVal = QueryResult.ERROR;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the article node ids from search table.
        /// </summary>
        /// <param name="langId">The LCID.</param>
        /// <param name="ArticleIds">The article ids (out).</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public QueryResult GetArticleNodeIdList(int langId, out List<int> ArticleIds) {
            ArticleIds = null;

            QueryResult retVal = QueryResult.SUCCESS;
            if (this.m_Table == null || LangId != langId) {
                retVal = this.PreFilterDbTable(langId);
            }

            if (retVal != QueryResult.SUCCESS) {
                return retVal;
            }

            try {
                ArticleIds = new List<int>();
                // Every article with at least one row in the cached language, once each, in table
                // order; e.g. rows of articles 4, 4, 9 give [4, 9].
                foreach (DataRow row in this.m_Table.Rows) {
                    int artId = (int)row["ArticleNodeId"];
                    if (!ArticleIds.Contains(artId)) {
                        ArticleIds.Add(artId);
                    }
                }
                retVal = QueryResult.SUCCESS;
            } catch {
                ArticleIds = null;
                retVal = QueryResult.ERROR;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the available product languages based on LanguageDependendInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<int> GetUsedLanguageList() {
            List<int> retVal = new List<int>();

            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            if (!wasAlreadyOpen) {
                this.m_DBA.OpenDBConnection();
            }

            try {
                if (this.m_DBA.State == ConnectionState.Open) {
                    // A failure is swallowed and an empty list is returned.
                    DataTable dt = this.m_DBA.ExecuteDBQuery(SQLCommands.GetUsedLanguages, null, false);
                    foreach (DataRow row in dt.Rows) {
                        if (row.ItemArray.Length > 0) {
                            // The cast requires Int32 values; one that cannot be unboxed throws,
                            // and the catch keeps the languages added before it.
                            retVal.Add((int)(row[0] ?? -1));
                        }
                    }
                }
            } catch {
            } finally {
                if (!wasAlreadyOpen) {
                    this.m_DBA.CloseDBConnection();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Dumps the language dependend XML table to disk.
        /// </summary>
        /// <param name="lcid">The LCID.</param>
        /// <param name="overrideExistent">if set to <c>true</c> [override existent].</param>
        /// <returns>The LCID xml.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool WriteLanguageDependendXmlTable(int lcid, bool overrideExistent) {

            bool retVal = false;

            // With another or no language cached this only loads lcid from the database, and
            // PreFilterDbTable writes the zip itself without overriding an existing one; the
            // return is then true for SUCCESS and NONE alike, and m_Table and LangId change.
            if (lcid != this.LangId || this.m_Table == null) {
                return this.PreFilterDbTable(lcid) != QueryResult.ERROR;
            }

            string schemaPath = string.Empty;
            string tablePath = string.Empty;

            try {
                // The per-language name goes into both files, so the data read back matches the
                // table described by the schema.
                this.m_Table.TableName = string.Format(_searchTableName, lcid);

                // Schema and data are first written to the temp folder; only the zip lands beside
                // the database, and the temp files are deleted in finally.
                schemaPath = Path.Combine(Path.GetTempPath(), string.Format(_xmlSchemaFileName, lcid));
                this.m_Table.WriteXmlSchema(schemaPath);

                tablePath = Path.Combine(Path.GetTempPath(), string.Format(_xmlTableFileName, lcid));
                this.m_Table.WriteXml(tablePath);

                // The zip goes into the database's folder, e.g. DbPath 'data\cat.accdb' with lcid
                // 7 gives 'data\SearchTable(7).zip'.
                string zipPath = Path.Combine(Path.GetDirectoryName(this.DbPath), string.Format(_zipFileName, lcid));

                // Without overrideExistent an existing zip is kept and false is returned, though
                // the temp files were written and are deleted again.
                if (overrideExistent || !System.IO.File.Exists(zipPath)) {
                    // The zip holds both files; ReadLanguageDependendXmlTable looks for them by
                    // these names after unzipping.
                    retVal = DeCompressor.CompressToFile(zipPath, new List<string>(new[] { schemaPath, tablePath }));
                }
            } catch {
                retVal = false;
            } finally {
                System.IO.File.Delete(schemaPath);
                System.IO.File.Delete(tablePath);
            }

            return retVal;
        }

        /// <summary>
        /// Reads the language dependend XML table.
        /// </summary>
        /// <param name="lcid">The LCID.</param>
        /// <returns>If the table has been read.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool ReadLanguageDependendXmlTable(int lcid) {

            bool retVal = false;

            // The cached table is replaced before reading, so a failed read leaves an empty,
            // schema-less table instead of the old one, and no language marked as loaded.
            this.m_Table = new DataTable();
            this.LangId = -1;

            // Unzips into the database folder itself, next to the database and the zip.
            string path = Path.GetDirectoryName(this.DbPath);

            // The zip is looked for next to the database, under the same name the writer used.
            string zipPath = Path.Combine(path, string.Format(_zipFileName, lcid));

            List<string> files;

            // When DecompressToDirectory reports failure the method returns false, and
            // GetArticleInfoTable then falls back to loading from the database.
            if (DeCompressor.DecompressToDirectory(zipPath, path, out files)) {
                string schemaPath = Path.Combine(path, string.Format(_xmlSchemaFileName, lcid));
                if (System.IO.File.Exists(schemaPath)) {
                    try {
                        // The schema is read first so ReadXml fills columns with the types the
                        // written table had, which the (int) casts of the query methods rely on.
                        this.m_Table.ReadXmlSchema(schemaPath);

                        string tablePath = Path.Combine(path, string.Format(_xmlTableFileName, lcid));
                        if (System.IO.File.Exists(tablePath)) {
                            this.m_Table.ReadXml(tablePath);

                            // The unzipped files are deleted only after a complete read.
                            System.IO.File.Delete(schemaPath);
                            System.IO.File.Delete(tablePath);

                            // Callers compare LangId to decide whether to reload.
                            this.LangId = lcid;
                            retVal = true;
                        }
                    } catch {
                        // A failed read leaves m_Table with whatever was read and LangId at -1, so
                        // the next query loads again.
                        retVal = false;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Creates the search sort string.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="searchString">The search string. (out)</param>
        /// <param name="sortString">The sort string. (out)</param>
        private static void CreateSearchSortString(SearchTableEntry entry, out string searchString, out string sortString) {
            // Builds a DataTable.Select filter and sort; string literals are single-quoted there,
            // so quotes inside a text value are doubled.
            string sort = string.Empty;

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ProductPart = '");
            stringBuilder.Append(entry.Part);
            stringBuilder.Append("' ");

            stringBuilder.Append("AND ");

            stringBuilder.Append("Category = '");
            stringBuilder.Append(entry.Category);
            stringBuilder.Append("' ");

            stringBuilder.Append("AND ");

            // The runtime type of Value picks the column: double NumericValue, string Value, int
            // Id. E.g. part Lamp, category Flux and 3.5 give "ProductPart = 'Lamp' AND Category =
            // 'Flux' AND NumericValue = 3.5" sorted by "NumericValue ASC". Any other type leaves
            // the filter ending in 'AND ', which Select cannot parse, and a null Value throws at
            // GetType; GetArticleNodeIdList turns both into ERROR.
            switch (entry.Value.GetType().ToString()) {
                case "System.Double":
                    stringBuilder.Append("NumericValue = ");
                    // Invariant culture writes the decimal point as '.', as Select expressions
                    // expect; a culture with a decimal comma would produce a different filter.
                    stringBuilder.Append(((double)entry.Value).ToString(CultureInfo.InvariantCulture));
                    sort = "NumericValue ASC";
                    break;
                case "System.String":
                    stringBuilder.Append("Value = '");
                    stringBuilder.Append(entry.Value.ToString().Replace("'", "''"));
                    stringBuilder.Append("'");
                    sort = "Value ASC";
                    break;
                case "System.Int32":
                    stringBuilder.Append("Id = ");
                    stringBuilder.Append(entry.Value.ToString());
                    sort = "Id ASC";
                    break;
            }

            searchString = stringBuilder.ToString();
            sortString = sort;
        }
        #endregion

        #region Private DB-Statements
        /// <summary>
        /// Creates the search table structure.
        /// </summary>
        private NonQueryResult CreateSearchTableStructure(bool overwrite) {

            // The index is created only right after CreateTable reports SUCCESS, that is for a
            // table made in this call; an existing table returns NOACTION and its index is left
            // alone.
            NonQueryResult r = this.CreateTable(_searchTableDBName, this._searchTableFields, overwrite);
            if (r == NonQueryResult.SUCCESS) {
                r = this.CreateIndex(_searchTableDBName, "ArticleNodeId");
            }

            return r;
        }

        /// <summary>
        /// Creates the index.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        private NonQueryResult CreateIndex(string tableName, string columnName) {

            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            NonQueryResult result = NonQueryResult.NOACTION;
            try {
                if (!wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }

                bool exist = false;
                if (this.m_DBA.State == ConnectionState.Open) {
                    // DoesTableExist uses a second, short-lived connection while m_DBA stays open.
                    exist = this.DoesTableExist(tableName);
                }

                // Without the table nothing is tried and NOACTION is returned.
                if (exist) {
                    this.m_DBA.BeginTransaction();
                    try {
                        // The index name is always IDX; if creation throws, for instance because
                        // the index already exists, the transaction is rolled back and NOACTION is
                        // returned rather than FAIL.
                        this.m_DBA.ExecuteDBNonQuery("CREATE INDEX IDX ON " + tableName + " (" + columnName + ")", null, true);
                        this.m_DBA.EndTransaction();
                        result = NonQueryResult.SUCCESS;
                    } catch {
                        this.m_DBA.RollBackTransaction();
                        result = NonQueryResult.NOACTION;
                    }
                }
            } catch {
                result = NonQueryResult.FAIL;
            } finally {
                // m_DBA is always closed and reopened only when it was open on entry, so a caller
                // keeps its open or closed state but on a reopened connection.
                this.m_DBA.CloseDBConnection();
                if (wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the table.
        /// </summary>
        /// <param name="tableName">The name of the table.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="overrideExistent">if set to <c>true</c> [override existent].</param>
        private NonQueryResult CreateTable(string tableName, IList<KeyValuePair<string, string>> fields, bool overrideExistent) {
            if (fields == null) {
                throw new ArgumentNullException("fields");
            }

            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            NonQueryResult result = NonQueryResult.NOACTION;
            try {
                if (!wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }

                if (this.m_DBA.State == ConnectionState.Open) {
                    // DropTable returns NOACTION when there is nothing to drop, which still lets
                    // the create below run.
                    if (overrideExistent) {
                        result = this.DropTable(tableName);
                    }

                    // && binds tighter than ||: create when overwriting and the drop did not fail,
                    // or when not overwriting and the table is missing. E.g. overwrite false with
                    // the table present skips both and returns NOACTION; overwrite true with a
                    // failed drop returns FAIL.
                    if (overrideExistent && result != NonQueryResult.FAIL || !overrideExistent && !this.DoesTableExist(tableName)) {
                        this.m_DBA.BeginTransaction();
                        try {
                            StringBuilder createStatement = new StringBuilder();

                            createStatement.Append("CREATE TABLE ");
                            createStatement.Append(tableName);
                            createStatement.Append(" ( ");

                            int max = fields.Count;
                            for (int i = 0; i < max; i++) {
                                // Each pair becomes a bracketed name, a space and its type; with
                                // the constructor's fields the statement reads 'CREATE TABLE
                                // SearchTable ( [ArticleNodeId] INT, [LanguageId] INT, ...,
                                // [ParentId] INT );'.
                                if (!fields[i].Key.Trim().StartsWith("[")) {
                                    createStatement.Append("[");
                                }

                                createStatement.Append(fields[i].Key);
                                if (!fields[i].Key.Trim().EndsWith("] ")) {
                                    createStatement.Append("] ");
                                }

                                createStatement.Append(fields[i].Value);
                                if (i < max - 1) {
                                    createStatement.Append(", ");
                                }
                            }

                            createStatement.Append(" );");

                            // The DDL runs in a transaction, so a failing statement is rolled back
                            // and reported as FAIL.
                            this.m_DBA.ExecuteDBNonQuery(createStatement.ToString(), null, true);
                            this.m_DBA.EndTransaction();
                            result = NonQueryResult.SUCCESS;
                        } catch {
                            this.m_DBA.RollBackTransaction();
                            result = NonQueryResult.FAIL;
                        }
                    }
                }
            } catch {
                // A failure to open, or one from DropTable or DoesTableExist, also counts as FAIL.
                result = NonQueryResult.FAIL;
            } finally {
                // Like CreateIndex, closes the connection and opens it again when it was open
                // before, as it is when BuildSearchTableInDb prepares the structure.
                this.m_DBA.CloseDBConnection();
                if (wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the entries.
        /// </summary>
        /// <param name="articleIds">The article ids.</param>
        private NonQueryResult DeleteEntries(IEnumerable<int> articleIds) {
            if (articleIds == null) {
                throw new ArgumentNullException("articleIds");
            }

            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            NonQueryResult result = NonQueryResult.NOACTION;
            try {
                if (!wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }

                if (this.m_DBA.State == ConnectionState.Open) {
                    // A single parameter object serves every id; only its value is replaced before
                    // each execution.
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        { new OleDatabaseCommandParameter("ArtID:", OleDbType.Integer, 0) };

                    // All deletes share one transaction: either the rows of every listed article
                    // go, or an exception rolls all of them back and FAIL is returned.
                    this.m_DBA.BeginTransaction();
                    foreach (int id in articleIds) {
                        parameters["ArtID:"].Value = id;
                        this.m_DBA.ExecuteDBNonQuery(SQLCommands.DeleteSearchTableEntries, parameters, true);
                    }
                    this.m_DBA.EndTransaction();
                    // An empty id list commits an empty transaction and still returns SUCCESS,
                    // which lets BuildSearchTableInDb start the worker.
                    result = NonQueryResult.SUCCESS;
                }
            } catch {
                this.m_DBA.RollBackTransaction();
                result = NonQueryResult.FAIL;
            } finally {
                if (!wasAlreadyOpen) {
                    this.m_DBA.CloseDBConnection();
                }
            }

            return result;
        }

        /// <summary>
        /// Drops the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        private NonQueryResult DropTable(string tableName) {
            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            NonQueryResult result = NonQueryResult.NOACTION;
            try {
                if (!wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }

                // Only an existing table is dropped; a missing one leaves NOACTION, which
                // CreateTable accepts as nothing to drop.
                if (this.m_DBA.State == ConnectionState.Open && this.DoesTableExist(tableName)) {
                    try {
                        this.m_DBA.BeginTransaction();
                        this.m_DBA.ExecuteDBNonQuery(string.Format("DROP TABLE {0}", tableName), null, true);
                        this.m_DBA.EndTransaction();
                        result = NonQueryResult.SUCCESS;
                    } catch {
                        this.m_DBA.RollBackTransaction();
                        result = NonQueryResult.FAIL;
                    }
                }
            } catch {
                // Failures from opening or from DoesTableExist give FAIL.
                result = NonQueryResult.FAIL;
            } finally {
                this.m_DBA.CloseDBConnection();
                if (wasAlreadyOpen) {
                    this.m_DBA.OpenDBConnection();
                }
            }

            return result;
        }
        #endregion

        #region Search Methods

        /// <summary>
        /// Gets the article node id list for table building.
        /// </summary>
        /// <param name="idList">The id list.</param>
        private QueryResult GetArticleNodeIdListForTableBuilding(out List<int> idList) {
            // NONE stays only if the structure query returns null without throwing; ERROR when it
            // throws; SUCCESS once a table came back, even an empty one.
            QueryResult result = QueryResult.NONE;
            idList = new List<int>();

            // Reads the same database file through a DBA of its own, closed in finally before the
            // rows are turned into ids.
            DBA dba = new DBA(this.m_DbPath);
            StructureCacheSettings.SetDbaCache(dba);
            dba.OpenDBConnection();
            DataTable table;
            try {
                // Articles with status Deleted are left out.
                table = dba.GetLuminaireTableWithoutStatus(ArticleStatus.Deleted, true);
            } catch {
                table = null;
                result = QueryResult.ERROR;
            } finally {
                dba.CloseDBConnection();
            }

            if (table != null) {
                foreach (DataRow row in table.Rows) {
                    // Convert.ToInt32 accepts any numeric column type; a DBNull id throws here,
                    // outside the try, and reaches the caller.
                    idList.Add(Convert.ToInt32(row["ArticleNodeID"]));
                }

                result = QueryResult.SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the group.
        /// </summary>
        /// <param name="art">The art.</param>
        /// <param name="productPart">The product part to return.</param>
        /// <returns></returns>
        private static List<int> GetGroupIndex(Article art, ProductParts productPart) {
            // subType stays 0 for parts other than Group1 to Group10, and the loop then collects
            // groups whose NodeSubType is 0.
            NodeSubTypes subType = 0;
            List<int> retVal = new List<int>();

            switch (productPart) {
                case ProductParts.Group1:
                    subType = NodeSubTypes.SortingGroup1;
                    break;
                case ProductParts.Group2:
                    subType = NodeSubTypes.SortingGroup2;
                    break;
                case ProductParts.Group3:
                    subType = NodeSubTypes.SortingGroup3;
                    break;
                case ProductParts.Group4:
                    subType = NodeSubTypes.SortingGroup4;
                    break;
                case ProductParts.Group5:
                    subType = NodeSubTypes.SortingGroup5;
                    break;
                case ProductParts.Group6:
                    subType = NodeSubTypes.SortingGroup6;
                    break;
                case ProductParts.Group7:
                    subType = NodeSubTypes.SortingGroup7;
                    break;
                case ProductParts.Group8:
                    subType = NodeSubTypes.SortingGroup8;
                    break;
                case ProductParts.Group9:
                    subType = NodeSubTypes.SortingGroup9;
                    break;
                case ProductParts.Group10:
                    subType = NodeSubTypes.SortingGroup10;
                    break;
            }

            // Positions in art.Groups, not ids, because the caller reads the groups by index;
            // several groups may share a subtype, e.g. two SortingGroup2 groups at positions 1 and
            // 4 give [1, 4].
            int count = art.Groups.Count;
            for (int i = 0; i < count; i++) {
                if (art.Groups[i].NodeSubType == (int)subType) {
                    retVal.Add(i);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks whether the langs are OK.
        /// </summary>
        /// <param name="listLangsChosen">The list langs chosen.</param>
        /// <param name="listLangsUsed">The list langs used.</param>
        /// <param name="nagMode">if set to <c>true</c> [nag mode].</param>
        private NonQueryResult CheckIfLanguagesOK(IEnumerable<int> listLangsChosen, out List<int> listLangsUsed, bool nagMode) {
            NonQueryResult retVal = NonQueryResult.NOACTION;
            // Starts as a copy of the chosen languages and loses each one without type-1 infos;
            // IsLangIdInDatabase opens m_DBA for each check when it is closed.
            listLangsUsed = new List<int>(listLangsChosen);
            List<int> unSupportedLangIds = new List<int>();

            foreach (int lang in listLangsChosen) {
                if (!this.IsLangIdInDatabase(lang)) {
                    unSupportedLangIds.Add(lang);
                    listLangsUsed.Remove(lang);
                }
            }

            int err = -1;
            string txt = string.Empty;

            // Checks in order: no language left is FAIL, language 0 missing is FAIL, and in nag
            // mode only language 0, or any dropped language, gives WARNING; otherwise NOACTION.
            // E.g. chosen [0, 7] with 7 unsupported gives NOACTION and no error without nag mode,
            // and WARNING plus 'Language 7 not supported!' with it.
            if (listLangsUsed.Count == 0) {
                err = -1000;
                txt = "No selected language supported!";
                retVal = NonQueryResult.FAIL;
            } else if (!listLangsUsed.Contains(0)) {
                err = -1000;
                txt = "Default Language NOT selected!";
                retVal = NonQueryResult.FAIL;
            } else if (nagMode) {
                // When both nag cases hold, the dropped-language branch also sets WARNING and both
                // kinds of error are recorded.
                if (listLangsUsed.Count == 1 && listLangsUsed[0] == 0) {
                    err = -1000;
                    txt = "Only Default Language selected!";
                    retVal = NonQueryResult.WARNING;
                }

                if (unSupportedLangIds.Count > 0) {
                    if (this.m_Errors == null) {
                        this.m_Errors = new List<EntryError>();
                    }

                    foreach (int lang in unSupportedLangIds) {
                        this.m_Errors.Add(new EntryError(-1000, lang, SearchCategories.None, ProductParts.None, null, string.Format("Language {0} not supported!", lang), "->All Articles<-"));
                    }

                    retVal = NonQueryResult.WARNING;
                }
            }

            // err is passed where the per-language errors pass the language; -1 means no general
            // message was set.
            if (err != -1) {
                if (this.m_Errors == null) {
                    this.m_Errors = new List<EntryError>();
                }

                this.m_Errors.Add(new EntryError(-1000, err, SearchCategories.None, ProductParts.None, null, txt, "->All Articles<-"));
            }

            return retVal;
        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Runs on a worker thread; it uses m_DBA and m_Table while the UI thread may also touch
        /// them, so its writes take the lock on the manager that the query methods take.
        /// </summary>
        private void m_BW_DoWork(object sender, DoWorkEventArgs e) {
            // NOACTION stays the result when the argument or its id list is missing or the
            // language check fails.
            e.Result = NonQueryResult.NOACTION;
            BwArgument args = e.Argument as BwArgument;

            if (args != null && args.IDList != null) {
                if (args.IDList.Count > 0) {
                    // A double, so the percentage is computed in floating point and truncated:
                    // with 400 ids the 3rd written article reports (int)(300.0 / 400) = 0 and the
                    // 4th reports 1. Skipped articles do not count, so the last report can stay
                    // below 100.
                    double max = args.IDList.Count;
                    int progress = 0;

                    List<int> langIdList;
                    // FAIL ends the build with result NOACTION; m_Errors tells the reason. The
                    // WARNING of nag mode is the result to start from, so that it sticks.
                    NonQueryResult languagesResult = this.CheckIfLanguagesOK(args.LangIdList, out langIdList, args.NagMode);
                    if (languagesResult == NonQueryResult.FAIL) {
                        return;
                    }

                    // The WARNING of nag mode, or NOACTION, is the starting result the per-article
                    // results are merged into.
                    e.Result = languagesResult;

                    bool hasDBChanges = false;

                    // A DBA of its own, passed to WriteArticleInSearchTable for lamp, mounting and
                    // design category lookups.
                    DBA dba = new DBA(this.m_DbPath);
                    dba.OpenDBConnection();
                    StructureCacheSettings.SetDbaCache(dba);

                    // WriteArticleInSearchTable writes only when m_DBA is open and never opens it,
                    // so it is opened here when needed.
                    bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
                    if (!wasAlreadyOpen) {
                        this.m_DBA.OpenDBConnection();
                    }

                    // Both connections stay open for the whole loop; cancelling closes the
                    // structure connection, and the completion handler closes m_DBA.
                    foreach (int id in args.IDList) {
                        // Checked once per article before loading it; rows already written stay in
                        // the table, and neither the status nor the zips are updated.
                        if (this.m_BW.CancellationPending) {
                            dba.CloseDBConnection();
                            e.Cancel = true;
                            return;
                        }

                        // Only articles with an ArticleInfoID of 0 or more and a non-empty
                        // InternalIdentifier are written; the rest are skipped and add no
                        // progress.
                        Article art = dba.GetIncompleteLuminaire(id, 0);

                        if (art != null && art.ArticleInfoID >= 0 && !string.IsNullOrEmpty(art.InternalIdentifier)) {
                            // WriteArticleInSearchTable is synchronized, so query methods on other
                            // threads wait while one article is written.
                            NonQueryResult result = this.WriteArticleInSearchTable(art, langIdList, args.InfoList, args.NagMode, dba);

                            // One article written successfully is enough to mark the database as
                            // changed.
                            if (result == NonQueryResult.SUCCESS) {
                                hasDBChanges = true;
                            }

                            // While the result is WARNING only an article FAIL replaces it; after
                            // that every article sets the result. E.g. starting from WARNING,
                            // SUCCESS then SUCCESS ends WARNING, SUCCESS then FAIL ends FAIL, and
                            // FAIL then SUCCESS ends SUCCESS; without a warning the last article's
                            // result is the outcome.
                            if (e.Result is NonQueryResult) {
                                if ((NonQueryResult)e.Result != NonQueryResult.WARNING || result == NonQueryResult.FAIL) {
                                    e.Result = result;
                                }
                            }

                            this.m_BW.ReportProgress((int)((++progress) * 100.0 / max));
                        }
                    }

                    // The structure connection is closed, and m_DBA too if this method opened it;
                    // PreFilterDbTable below opens m_DBA itself when needed.
                    dba.CloseDBConnection();

                    if (!wasAlreadyOpen) {
                        this.m_DBA.CloseDBConnection();
                    }

                    // Only after at least one successful article: the timestamp is updated and
                    // each used language's zip rewritten; otherwise both stay as they were.
                    if (hasDBChanges) {
                        this.SetDatabaseStatus();

                        foreach (var langId in langIdList) {
                            // Forces a new zip for each language; this reloads m_Table from the
                            // database once per language, on the worker thread, under the lock of
                            // the query methods, so that none of them loads another language
                            // between the two calls.
                            lock (this) {
                                this.PreFilterDbTable(langId);
                                this.WriteLanguageDependendXmlTable(langId, true);
                            }
                        }
                    }
                } else {
                    // An empty id list ends the build as FAIL.
                    e.Result = NonQueryResult.FAIL;
                }
            }
        }

        private void m_BW_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Forwards with the worker as sender; without a subscriber the progress is dropped.
            if (this.OnProgressChanged != null) {
                this.OnProgressChanged(sender, e);
            }
        }

        private void m_BW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Also closes a connection the caller had open before starting the build; under the
            // lock, so that no query method on another thread has it closed while using it.
            lock (this) {
                this.m_DBA.CloseDBConnection();
            }
            // Called by the worker and directly by BuildSearchTableInDb, so sender is either the
            // worker or this manager.
            if (this.OnFinished != null) {
                this.OnFinished(sender, e);
            } else {
                // Without a subscriber a message box reports the outcome; only SUCCESS counts as
                // updated, so WARNING and NOACTION show the error text.
                string text = "Error during SearchTable update";
                if (e.Result is NonQueryResult && (NonQueryResult)e.Result == NonQueryResult.SUCCESS) {
                    text = "SearchTable updated";
                }
                System.Windows.Forms.MessageBox.Show(text, "No Finished Eventhandler implemented");
            }
        }

        /// <summary>
        /// Takes the first file with subtype File, the entry's language and an internal name equal
        /// ignoring case, e.g. 'pic1' matches 'Pic1', and puts its id into the entry's Value;
        /// without a match it returns false, leaves the entry unchanged, and the caller adds
        /// nothing for that language.
        /// </summary>
        private bool AddLampAdditionalFileIdToEntry(ref LampGeometry lamp, string internalName, ref SearchTableEntry entry) {
            for (int i = 0; i < lamp.Files.Count; i++) {
                if (lamp.Files[i].NodeSubType == (int)NodeSubTypes.File && lamp.Files[i].LanguageID == entry.LangId && lamp.Files[i].InternalName.ToLower() == internalName.ToLower()) {
                    entry.Value = lamp.Files[i].ID;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same match over the article's files.
        /// </summary>
        private bool AddArticleAdditionalFileIdToEntry(ref Article art, string internalName, ref SearchTableEntry entry) {

            for (int i = 0; i < art.Files.Count; i++) {
                if (art.Files[i].NodeSubType == (int)NodeSubTypes.File && art.Files[i].LanguageID == entry.LangId && art.Files[i].InternalName.ToLower() == internalName.ToLower()) {
                    entry.Value = art.Files[i].ID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same match over the group's content list, looking only at contents that are Files.
        /// </summary>
        private bool AddGroupAdditionalFileIdToEntry(ref Group group, string internalName, ref SearchTableEntry entry) {
            for (int i = 0; i < group.ContentList.Count; i++) {
                if (group.ContentList[i].Content is File && ((File)group.ContentList[i].Content).NodeSubType == (int)NodeSubTypes.File && ((File)group.ContentList[i].Content).LanguageID == entry.LangId && ((File)group.ContentList[i].Content).InternalName.ToLower() == internalName.ToLower()) {
                    entry.Value = ((File)group.ContentList[i].Content).ID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads one language's rows into m_Table: NONE when m_DBA cannot be opened, SUCCESS with
        /// rows, ERROR with no rows or on an exception.
        /// </summary>
        private QueryResult PreFilterDbTable(int langId) {
            QueryResult result = QueryResult.NONE;
            bool wasAlreadyOpen = this.m_DBA.State == ConnectionState.Open;
            if (!wasAlreadyOpen) {
                this.m_DBA.OpenDBConnection();
            }

            try {
                if (this.m_DBA.State == ConnectionState.Open) {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                        { new OleDatabaseCommandParameter("LangId:", OleDbType.Integer, langId) };

                    // m_Table is replaced before the check, so an empty result still discards the
                    // previously cached language.
                    this.m_Table = this.m_DBA.ExecuteDBQuery(SQLCommands.PreFilterLangIdString, parameters, false);
                    if (this.m_Table.Rows.Count != 0) {
                        result = QueryResult.SUCCESS;
                        this.LangId = langId;
                        // Writes the zip only when none exists yet; whether writing worked does
                        // not change the SUCCESS returned.
                        this.WriteLanguageDependendXmlTable(langId, false);
                    } else {
                        // A language without rows is treated as ERROR, like a failed query, and
                        // LangId marks nothing loaded.
                        this.LangId = -1;
                        result = QueryResult.ERROR;
                    }
                }
            } catch {
                // LangId -1 makes the next query reload, even if m_Table still holds older rows.
                this.LangId = -1;
                result = QueryResult.ERROR;
            } finally {
                if (!wasAlreadyOpen) {
                    this.m_DBA.CloseDBConnection();
                }
            }

            return result;
        }

        /// <summary>
        /// The translation for languageId when one exists, otherwise Content; a null info gives an
        /// empty string.
        /// </summary>
        private static string GetTranslation(LanguageDependentInformation info, int languageId) {
            if (info == null) {
                return string.Empty;
            }

            return info.Translations.ContainsKey(languageId) ? info.Translations[languageId] : info.Content;
        }

        /// <summary>
        /// Collects SearchTableEntry objects for one article, mostly one per language and requested
        /// pair, then inserts them one by one through m_DBA. Each pair runs in its own try, so an
        /// exception in one category is recorded in m_Errors and the other categories are still
        /// collected; insert errors are recorded per entry. Returns NOACTION when m_DBA is closed,
        /// FAIL on an exception outside those tries, SUCCESS otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private NonQueryResult WriteArticleInSearchTable(Article art, IEnumerable<int> langIds, IEnumerable<KeyValuePair<ProductParts, SearchCategories>> infosToUse, bool nagMode, DBA structDBA) {
            if (langIds == null) {
                throw new ArgumentNullException("langIds");
            }

            if (infosToUse == null) {
                throw new ArgumentNullException("infosToUse");
            }

            NonQueryResult retVal = NonQueryResult.NOACTION;

            try {
                // Does not open m_DBA; m_BW_DoWork opens it before the loop.
                if (this.m_DBA.State == ConnectionState.Open) {
                    // The last SearchTableEntry argument is the article id for article-level
                    // values and, for most values read from a mounting, design category, lamp,
                    // light emitting surface, equipment or group, that node's own id.
                    int artId = art.ID;
                    List<SearchTableEntry> entries = new List<SearchTableEntry>();
                    object value;
                    SearchTableEntry tableEntry;

                    // Entries of all pairs are gathered before any insert, so a later pair's
                    // exception does not stop the earlier entries from being written.
                    foreach (KeyValuePair<ProductParts, SearchCategories> pair in infosToUse) {

                        // Entries added before an exception in this pair stay in the list and are
                        // written.
                        try {
                            switch (pair.Key) {
                                case ProductParts.Article:
                                    switch (pair.Value) {
                                        case SearchCategories.Name:
                                            // Name, number, description and tender text are read
                                            // per language from the article's getters.
                                            foreach (int langId in langIds) {
                                                value = art.GetName(langId);
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                        case SearchCategories.Number:
                                            foreach (int langId in langIds) {
                                                value = art.GetNumber(langId);
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                        case SearchCategories.Picture:
                                            // One value for all languages: the picture's id, or -1
                                            // when the article has none.
                                            value = art.Picture != null ? art.Picture.ID : -1;
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                        case SearchCategories.DescriptionText:
                                            foreach (int langId in langIds) {
                                                value = art.GetDescription(langId);
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                        case SearchCategories.DescriptionId:
                                            // Only the first info of type Description is used, the
                                            // inner break ending the search; its id is the value
                                            // for every language.
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.Description) {
                                                    
                                                    value = info.ID;
                                                    foreach (int langId in langIds) {
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.TenderText:
                                            foreach (int langId in langIds) {
                                                value = art.GetAdvertisementText(langId);
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                        case SearchCategories.MountingType:
                                            foreach (int langId in langIds) {

                                                // One entry per language for the main mounting and
                                                // one for each optional mounting, named through
                                                // GetValueFromMountingNode's cache; an article
                                                // without either adds nothing.
                                                if (art.MountingNode != null) {
                                                    value = GetValueFromMountingNode(art.MountingNode, langId, structDBA);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, art.MountingNode.ID);
                                                    entries.Add(tableEntry);
                                                }

                                                if (art.MountingOptionalsNode != null) {

                                                    foreach (var mounting in art.MountingOptionalsNode.Mountings) {
                                                        value = GetValueFromMountingNode(mounting, langId, structDBA);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, mounting.ID);
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.DCMountingPlace:
                                            // Every design category of subtype DCMountingPlace
                                            // adds one entry per language; entries.Contains, using
                                            // SearchTableEntry's equality, skips one equal to an
                                            // entry already collected. The other DC categories
                                            // below follow the same pattern with their own
                                            // subtype.
                                            foreach (DesignCategory category in art.DesignCategories) {
                                                if (category.NodeSubType == (int)ProductSubTypes.DCMountingPlace) {
                                                    foreach (int langId in langIds) {
                                                        value = category.GetName(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, category.ID);
                                                        if (!entries.Contains(tableEntry)) {
                                                            entries.Add(tableEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.DCMountingType:
                                            foreach (DesignCategory category in art.DesignCategories) {
                                                if (category.NodeSubType == (int)ProductSubTypes.DCMountingType) {
                                                    foreach (int langId in langIds) {
                                                        value = category.GetName(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, category.ID);
                                                        if (!entries.Contains(tableEntry)) {
                                                            entries.Add(tableEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.DCAdjustability:
                                            foreach (DesignCategory category in art.DesignCategories) {
                                                if (category.NodeSubType == (int)ProductSubTypes.DCAdjustability) {
                                                    foreach (int langId in langIds) {
                                                        value = category.GetName(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, category.ID);
                                                        if (!entries.Contains(tableEntry)) {
                                                            entries.Add(tableEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.DCDesign:
                                            foreach (DesignCategory category in art.DesignCategories) {
                                                if (category.NodeSubType == (int)ProductSubTypes.DCDesign) {
                                                    foreach (int langId in langIds) {
                                                        value = category.GetName(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, category.ID);
                                                        if (!entries.Contains(tableEntry)) {
                                                            entries.Add(tableEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.DCProtection:
                                            foreach (DesignCategory category in art.DesignCategories) {
                                                if (category.NodeSubType == (int)ProductSubTypes.DCProtection) {
                                                    foreach (int langId in langIds) {
                                                        value = category.GetName(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, category.ID);
                                                        if (!entries.Contains(tableEntry)) {
                                                            entries.Add(tableEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        // DCMaxDimension shares this branch and reads the
                                        // categories of its own subtype.
                                        case SearchCategories.DCMaxDimension:
                                        case SearchCategories.DCControlable:
                                            foreach (DesignCategory category in art.DesignCategories) {
                                                if (category.NodeSubType == (int)(pair.Value == SearchCategories.DCMaxDimension ? ProductSubTypes.DCMaxDimension : ProductSubTypes.DCControlable)) {
                                                    foreach (int langId in langIds) {
                                                        value = category.GetName(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, category.ID);
                                                        if (!entries.Contains(tableEntry)) {
                                                            entries.Add(tableEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText1:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                // Only the first text info of this type whose
                                                // DialDefined is 1 is used, read per language; the
                                                // other additional texts below work the same way.
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText1 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText2:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText2 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText3:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText3 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText4:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText4 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText5:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText5 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText6:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText6 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText7:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText7 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText8:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText8 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText9:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText9 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalText10:
                                            foreach (LanguageDependentInformation info in art.LangDepInfos) {
                                                if (info.InformationTypeID == (int)InfoTypes.AdditionalText10 && info.DialDefined == 1) {
                                                    foreach (int langId in langIds) {
                                                        value = info.GetContent(langId);
                                                        tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                        entries.Add(tableEntry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPicture1:
                                            foreach (int langId in langIds) {
                                                // Starts with -1 and is added only when the article
                                                // has a 'Pic1' file in that language, whose id the
                                                // helper puts in; the other pictures and the PDF
                                                // cases below differ only in the internal name.
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "Pic1", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.AdditionalPicture2:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "Pic2", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPicture3:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "Pic3", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPicture4:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "Pic4", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPicture5:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "Pic5", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPDF1:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "PDF1", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPDF2:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "PDF2", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPDF3:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "PDF3", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPDF4:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "PDF4", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.AdditionalPDF5:
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, artId);
                                                if (AddArticleAdditionalFileIdToEntry(ref art, "PDF5", ref tableEntry)) {
                                                    entries.Add(tableEntry);
                                                }
                                            }
                                            break;
                                        case SearchCategories.SortNo:
                                            foreach (int langId in langIds) {
                                                // Numeric content of the first ArticleSortNo info
                                                // with DialDefined above 0, or 0 when there is none;
                                                // the same value for every language.
                                                value = GetInfoNumericContent(art, InfoTypes.ArticleSortNo);
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                        case SearchCategories.LDC:
                                            // For each LEO of each data item ULDEngine returns,
                                            // the value is a photometry file id: a lamp's when the
                                            // surface and the lamp's equipment allow override,
                                            // otherwise the surface's LDC. A LEO with neither
                                            // throws 'No LDC found.', so the category lands in
                                            // m_Errors, while entries of earlier LEOs stay
                                            // collected and are written.
                                            List<DataItem> dataItems = ULDEngine.GetDataItems(art);
                                            foreach (DataItem dataitem in dataItems) {
                                                // A single data item without any LEO throws; with
                                                // several data items an empty one is just passed
                                                // over.
                                                if (dataItems.Count == 1 && dataitem.LEOList.Count == 0) {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                foreach (LEO curLeo in dataitem.LEOList) {
                                                    bool sourceFound = false;
                                                    if (curLeo.LightEmittingSurface.LampCanOverridePhotometry) { //bool lamp Override
                                                        // The main lamp counts when it exists and has a
                                                        // photometry file; the optional lamps are checked in
                                                        // any case and the first qualifying one is added as
                                                        // well, so a LEO can contribute two lamp values.
                                                        if (curLeo.LampData != null // Lampdata exists
                                                            && curLeo.LampData.Equip.LampCanOverridePhotometry // Equip allows Override
                                                            && curLeo.LampData.Lamp != null && curLeo.LampData.Lamp.PhotometryFile != null) {
                                                            value = curLeo.LampData.Lamp.PhotometryFile.ID;
                                                            foreach (int langId in langIds) {
                                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, curLeo.LampData.Lamp.ID);
                                                                if (!entries.Contains(tableEntry)) {
                                                                    entries.Add(tableEntry);
                                                                }
                                                            }
                                                            sourceFound = true;
                                                        }
                                                        foreach (LampData lampData in curLeo.LampDataOptionals) {
                                                            if (lampData.Equip.LampCanOverridePhotometry // Equip allows Override
                                                                && lampData.Lamp != null && lampData.Lamp.PhotometryFile != null) {
                                                                value = lampData.Lamp.PhotometryFile.ID;
                                                                foreach (int langId in langIds) {
                                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lampData.Lamp.ID);
                                                                    if (!entries.Contains(tableEntry)) {
                                                                        entries.Add(tableEntry);
                                                                    }
                                                                }
                                                                sourceFound = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // The surface's own LDC is used only when no lamp
                                                    // source was found.
                                                    if (!sourceFound && curLeo.LightEmittingSurface != null && curLeo.LightEmittingSurface.LDC != null) {
                                                        value = curLeo.LightEmittingSurface.LDC.ID;
                                                        foreach (int langId in langIds) {
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, curLeo.LightEmittingSurface.ID);
                                                            if (!entries.Contains(tableEntry)) {
                                                                entries.Add(tableEntry);
                                                            }
                                                        }
                                                        sourceFound = true;
                                                    }
                                                    if (!sourceFound) {
                                                        throw new Exception("No LDC found.");
                                                    }
                                                }
                                            }
                                            break;
                                        case SearchCategories.ProductType:
                                            // Cast to double, the type that makes
                                            // CreateSearchSortString filter on NumericValue when a
                                            // search entry carries the same value.
                                            value = (double)art.ProductTypeID;
                                            foreach (int langId in langIds) {
                                                tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                entries.Add(tableEntry);
                                            }
                                            break;
                                    }
                                    break;
                                case ProductParts.LuminaireCase:
                                    // One color value per data item's geometry, deduplicated with
                                    // entries.Contains.
                                    List<DataItem> caseDataItems = ULDEngine.GetDataItems(art);
                                    foreach (DataItem caseDataItem in caseDataItems) {
                                        switch (pair.Value) {
                                            case SearchCategories.Color:
                                                value = (double)caseDataItem.Geo.Color;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, caseDataItem.Geo.ID);
                                                    if (!entries.Contains(tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                case ProductParts.Leo:
                                    switch (pair.Value) {
                                        case SearchCategories.Name:
                                            break;
                                        case SearchCategories.Number:
                                            break;
                                        case SearchCategories.Picture:
                                            break;
                                        case SearchCategories.DescriptionText:
                                            break;
                                        case SearchCategories.TenderText:
                                            break;
                                        case SearchCategories.Flux:
                                            break;
                                        case SearchCategories.Power:
                                            break;
                                        case SearchCategories.NrLamps:
                                            break;
                                    }
                                    break;
                                case ProductParts.Lamp:
                                    // Each lamp node of the article adds its own entries, so with
                                    // Flux requested an article with two lamps gets two Flux rows
                                    // per language.
                                    List<int> lampNodeIds = structDBA.SearchLampNodes(artId, false);
                                    foreach (int lampNodeId in lampNodeIds) {
                                        LampGeometry lamp;
                                        // Lamps come from m_LampCache when an earlier article or
                                        // build already loaded them.
                                        if (this.m_LampCache.ContainsKey(lampNodeId)) {
                                            lamp = (LampGeometry)this.m_LampCache[lampNodeId];
                                        } else {
                                            lamp = structDBA.GetLampUsingFileCache(lampNodeId, 0, false);
                                            this.m_LampCache.Add(lampNodeId, lamp);
                                        }

                                        switch (pair.Value) {
                                            case SearchCategories.Name:
                                                foreach (int langId in langIds) {
                                                    value = lamp.GetName(langId);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.Flux:
                                                value = lamp.LampData.Flux;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.Power:
                                                value = lamp.LampData.Power;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.DCLampType:

                                                // The lamp type is read as a design category once
                                                // per lamp and then named per language.
                                                DesignCategory dc = structDBA.GetDesignCategory(lamp.LampTypeID, 0, false);

                                                foreach (int langId in langIds) {
                                                    value = dc.GetName(langId);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.ILCOS:
                                                value = lamp.LampData.ILCOS;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.Socket:
                                                value = lamp.LampData.SocketType;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.Color:
                                                foreach (int langId in langIds) {
                                                    // Lamp color is read per language, unlike flux,
                                                    // power, ILCOS, socket and color index, which take
                                                    // one value for all languages.
                                                    value = lamp.GetLampColor(langId);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.ColorIndex:
                                                value = lamp.LampData.ColorIndex;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.AdditionalText1:
                                                // Lamp texts follow the article text rule, with the
                                                // lamp's id as last argument.
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText1 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText2:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText2 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText3:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText3 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText4:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText4 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText5:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText5 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText6:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText6 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText7:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText7 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText8:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText8 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText9:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText9 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText10:
                                                foreach (LanguageDependentInformation info in lamp.LangDepInfos) {
                                                    if (info.InformationTypeID == (int)InfoTypes.AdditionalText10 && info.DialDefined == 1) {
                                                        foreach (int langId in langIds) {
                                                            value = info.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, lamp.ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture1:
                                                foreach (int langId in langIds) {
                                                    // Lamp pictures and PDFs use the same file lookup as
                                                    // the article ones, over the lamp's files.
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic1", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture2:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic2", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture3:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic3", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture4:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic4", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture5:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "Pic5", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPDF1:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF1", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPDF2:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF2", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPDF3:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF3", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPDF4:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF4", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPDF5:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, lamp.ID);
                                                    if (AddLampAdditionalFileIdToEntry(ref lamp, "PDF5", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                case ProductParts.Equipment:

                                    // One entry per equipment and language: Power from TotalLoad,
                                    // NrLamps from NoLamps cast to double.
                                    List<Equipment> equipmentList = art.GetEquipments();

                                    foreach (Equipment equipment in equipmentList) {

                                        switch (pair.Value) {
                                            case SearchCategories.Power:
                                                foreach (int langId in langIds) {
                                                    entries.Add(new SearchTableEntry(artId, langId, pair.Key, pair.Value, equipment.TotalLoad, equipment.ID));
                                                }
                                                break;
                                            case SearchCategories.NrLamps:
                                                foreach (int langId in langIds) {
                                                    entries.Add(new SearchTableEntry(artId, langId, pair.Key, pair.Value, (double)equipment.NoLamps, equipment.ID));
                                                }
                                                break;
                                            case SearchCategories.Name:
                                                break;
                                            case SearchCategories.Number:
                                                break;
                                            case SearchCategories.Picture:
                                                break;
                                            case SearchCategories.DescriptionText:
                                                break;
                                            case SearchCategories.TenderText:
                                                break;
                                            case SearchCategories.Flux:
                                                break;
                                        }
                                    }
                                    break;
                                case ProductParts.Group1:
                                case ProductParts.Group2:
                                case ProductParts.Group3:
                                case ProductParts.Group4:
                                case ProductParts.Group5:
                                case ProductParts.Group6:
                                case ProductParts.Group7:
                                case ProductParts.Group8:
                                case ProductParts.Group9:
                                case ProductParts.Group10:
                                    // Every group of the matching sorting subtype contributes,
                                    // found by position through GetGroupIndex.
                                    List<int> groupIndices = GetGroupIndex(art, pair.Key);

                                    foreach (int index in groupIndices) {
                                        Group group = art.Groups[index];
                                        switch (pair.Value) {
                                            case SearchCategories.Name:
                                                foreach (int langId in langIds) {
                                                    value = art.Groups[index].GetName(langId);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, art.Groups[index].ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.ID:
                                                value = art.Groups[index].ID;
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, art.Groups[index].ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.Picture:
                                                // Picture is the first picture file with SortNo 0 in
                                                // the group's content; Picture2 below takes the
                                                // first with SortNo 1.
                                                foreach (NumberedObject numObj in art.Groups[index].ContentList) {
                                                    if (numObj.Content is File && numObj.SortNo == 0 &&
                                                        ((File)numObj.Content).FileCategory == (int)FileCategories.Pictures) {
                                                        value = ((File)numObj.Content).ID;
                                                        foreach (int langId in langIds) {
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, art.Groups[index].ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.Picture2:

                                                foreach (NumberedObject numObj in art.Groups[index].ContentList) {
                                                    if (numObj.Content is File && numObj.SortNo == 1 &&
                                                        ((File)numObj.Content).FileCategory == (int)FileCategories.Pictures) {
                                                        value = ((File)numObj.Content).ID;
                                                        foreach (int langId in langIds) {
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, art.Groups[index].ID);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.DescriptionText:
                                                // The group's Description gives the text per
                                                // language.
                                                LanguageDependentInformation info = art.Groups[index].Description;
                                                foreach (int langId in langIds) {
                                                    value = info.GetContent(langId);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, art.Groups[index].ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                            case SearchCategories.AdditionalText1:
                                                // Group texts come from the group's content list,
                                                // first matching info only; unlike the other group
                                                // values these entries carry the article id as last
                                                // argument.
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText1
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;

                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText2:

                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText2
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText3:
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText3
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText4:

                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText4
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText5:
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText5
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText6:
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText6
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText7:
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText7
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;

                                            case SearchCategories.AdditionalText8:
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText8
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;

                                            case SearchCategories.AdditionalText9:

                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText9
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalText10:
                                                foreach (NumberedObject numObj in group.ContentList) {
                                                    if (numObj.Content is LanguageDependentInformation &&
                                                        ((LanguageDependentInformation)numObj.Content).DialDefined == 1 &&
                                                        ((LanguageDependentInformation)numObj.Content).InformationTypeID == (int)InfoTypes.AdditionalText10
                                                        ) {
                                                        LanguageDependentInformation langInfo = (LanguageDependentInformation)numObj.Content;
                                                        foreach (int langId in langIds) {
                                                            value = langInfo.GetContent(langId);
                                                            tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, artId);
                                                            entries.Add(tableEntry);
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;

                                            case SearchCategories.AdditionalPicture1:
                                                foreach (int langId in langIds) {
                                                    // Group files are matched in the group's content
                                                    // list, with the group's id as last argument.
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, group.ID);
                                                    if (AddGroupAdditionalFileIdToEntry(ref group, "Pic1", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture2:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, group.ID);
                                                    if (AddGroupAdditionalFileIdToEntry(ref group, "Pic2", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture3:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, group.ID);
                                                    if (AddGroupAdditionalFileIdToEntry(ref group, "Pic3", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture4:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, group.ID);
                                                    if (AddGroupAdditionalFileIdToEntry(ref group, "Pic4", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.AdditionalPicture5:
                                                foreach (int langId in langIds) {
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, -1, group.ID);
                                                    if (AddGroupAdditionalFileIdToEntry(ref group, "Pic5", ref tableEntry)) {
                                                        entries.Add(tableEntry);
                                                    }
                                                }
                                                break;
                                            case SearchCategories.SortNo:
                                                foreach (int langId in langIds) {
                                                    // The group's own ArticleSortNo info, or 0 without
                                                    // one.
                                                    value = GetInfoNumericContent(group, InfoTypes.ArticleSortNo);
                                                    tableEntry = new SearchTableEntry(artId, langId, pair.Key, pair.Value, value, group.ID);
                                                    entries.Add(tableEntry);
                                                }
                                                break;
                                        }
                                    }
                                    break;
                            }
                        } catch (Exception ex) {
                            if (this.m_Errors == null) {
                                this.m_Errors = new List<EntryError>();
                            }

                            // Collection errors carry -1 as language, since the whole pair failed
                            // for all languages.
                            this.m_Errors.Add(new EntryError(artId, -1, pair.Value, pair.Key, ex, ex.Message, art.InternalIdentifier));
                        }
                    }

                    // Entries reporting IsNullOrEmpty are not written; each insert has its own
                    // try, so a failing row is recorded with its language and the next ones still
                    // go in.
                    foreach (SearchTableEntry entry in entries) {
                        try {
                            if (!entry.IsNullOrEmpty) {
                                m_DBA.ExecuteDBNonQuery(SQLCommands.InsertSearchTableEntry, entry.ToParamCollection(), false);
                            }
                        } catch (Exception ex) {
                            if (this.m_Errors == null) {
                                this.m_Errors = new List<EntryError>();
                            }

                            this.m_Errors.Add(new EntryError(artId, entry.LangId, entry.Category, entry.Part, ex, ex.Message, art.InternalIdentifier));
                        }
                    }

                    // The article counts as SUCCESS even when some pairs or inserts failed; those
                    // failures show only in Errors.
                    if (!nagMode || retVal != NonQueryResult.WARNING) {
                        retVal = NonQueryResult.SUCCESS;
                    }
                }
            } catch {
                // Only an exception outside the per-pair and per-entry tries gives FAIL, which in
                // the worker replaces even a WARNING.
                retVal = NonQueryResult.FAIL;
            }

            return retVal;
        }

        private object GetValueFromMountingNode(Mounting mounting, int langId, DBA structDba) {
            // Key of type, DialDefined and language, e.g. '3:1:7'; a null name from the structure
            // database is cached too, as Hashtable accepts null values.
            string key = string.Format("{0}:{1}:{2}", mounting.MountingType, mounting.DialDefined, langId);

            object obj;
            if (this.m_MountingTypeNameCache.ContainsKey(key)) {
                obj = this.m_MountingTypeNameCache[key];
            } else {
                obj = structDba.GetMountingTypeName(mounting.MountingType, mounting.DialDefined, langId, false);
                this.m_MountingTypeNameCache.Add(key, obj);
            }

            return obj;
        }

        /// <summary>
        /// First info with DialDefined above 0 and the wanted type; 0 when there is none, the same
        /// as a stored 0.
        /// </summary>
        private static double GetInfoNumericContent(BasicObject basicObject, InfoTypes infoType) {
            foreach (Information info in basicObject.Infos) {
                if (info.DialDefined > 0 && info.InformationTypeID == (int)infoType) {
                    return info.NumericContent;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search returning the text content, or an empty string when there is none.
        /// </summary>
        private static string GetInfoContent(BasicObject basicObject, InfoTypes infoType) {
            foreach (Information info in basicObject.Infos) {
                if (info.DialDefined > 0 && info.InformationTypeID == (int)infoType) {
                    return info.Content;
                }
            }
            return string.Empty;
        }

        #endregion

        #region IDisposable Member

        /// <summary>
        /// Dispose Method.
        /// </summary>
        public void Dispose() {

            // Errors on closing are swallowed so the worker and table are still disposed.
            if (this.m_DBA != null) {
                try {
                    this.m_DBA.CloseDBConnection();
                } catch {
                }
            }
            // Disposing the worker does not cancel a running build; CancelSearchTableCreation does
            // that.
            if (this.m_BW != null) {
                this.m_BW.Dispose();
            }
            if (this.m_Table != null) {
                this.m_Table.Dispose();
            }
        }
        #endregion

        #region Convenience functions

        /// <summary>
        /// Cancels the search table creation.
        /// </summary>
        public void CancelSearchTableCreation() {
            // Only requests cancellation; the worker stops before its next article and OnFinished
            // then reports Cancelled.
            if (!this.m_BW.CancellationPending) {
                this.m_BW.CancelAsync();
            }
        }
        #endregion
    }
}
