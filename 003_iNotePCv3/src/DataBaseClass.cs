/*
 * Keeps the program's records in a local Access database file. It finds or creates the file,
 * builds six tables when the file has none, and offers insert, update, delete and select calls for
 * user, inspector, project, note, file and sign records. It can also copy four of those tables
 * from a backup file. InitDB has to run first, because it sets the connection string that every
 * query method reads; each of those methods then opens and closes its own connection for that
 * single call. Database errors are caught and logged inside each method, so callers see them only
 * as a false, zero or unchanged result. The backup copy is the one stateful sequence:
 * ConnectionBkDB opens a connection and command held in fields, DataRecovery reads through them,
 * and CloseBkDB releases them.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Windows;
using System.Reflection;
using log4net;

namespace iNotePC_v3 {
    /// <summary>
    /// Holds two kinds of state. The main database is known only by path and connection string and
    /// is opened anew per call. The backup database is kept open in fields between ConnectionBkDB
    /// and CloseBkDB. Nothing here guards concurrent use of those backup fields, so one
    /// DataRecovery sequence should run at a time.
    /// </summary>
    class DataBaseClass {

        // Logger
        private static readonly log4net.ILog logger = 
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Folder that holds the main database file. It is set once in the constructor and is also
        /// the path DataRecovery writes into its log and error lines.
        /// </summary>
        private String strDataPath;
        /// <summary>
        /// Full path of the main database file, derived from strDataPath. InitDB checks it and
        /// creates it if needed, and ConnectionDB puts it into the connection string.
        /// </summary>
        private String strFileName;
        /// <summary>
        /// Database password placed into every connection string this class builds: the main file,
        /// the backup file and the ADOX creation string. The constructor sets it and no method in
        /// this class assigns it again.
        /// </summary>
        private String strPassword;
        /// <summary>
        /// Connection string for the main file. It is null until ConnectionDB runs, normally
        /// through InitDB. Every insert, update, delete and select method builds a fresh
        /// OleDbConnection from it. While it is null, those calls fail to open and end in their
        /// catch blocks.
        /// </summary>
        private String constr;
        /// <summary>
        /// Open connection to the backup file. ConnectionBkDB opens it, it stays open across method
        /// calls, and only CloseBkDB closes it. DataRecovery reads through it without opening
        /// anything itself.
        /// </summary>
        private OleDbConnection dbBkConnection = null;
        /// <summary>
        /// Command bound to dbBkConnection. DataRecovery rewrites its CommandText for each of the
        /// four backup tables it reads.
        /// </summary>
        private OleDbCommand dbBkCommand = null;
        /// <summary>
        /// Reader over the backup table currently being copied. It is shared across DataRecovery's
        /// four reads. It has to be closed before the next ExecuteReader on dbBkCommand, since a
        /// command cannot start a reader while its previous one is open.
        /// </summary>
        private OleDbDataReader dbBkDataReader = null;
        /// <summary>
        /// Connection string for the backup file, built by ConnectionBkDB from the path it is
        /// given.
        /// </summary>
        private String constrBk;


        //==========================================================
        // DataBaseClass Constructor
        //==========================================================
        public DataBaseClass() {

            // Start Log
            logger.Debug("============ DataBaseClass Constructor Started ============");

            // Places the database under the current user's roaming application-data folder, in a
            // fixed subfolder. Only the path is built here; no file or folder is touched until
            // InitDB runs.
            strDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.0\\DB";
            // The main database file name is fixed inside strDataPath. ExistDataFile,
            // CreateDataFile and ConnectionDB all work from this one value.
            strFileName = strDataPath + "\\NoteData.accdb";
            // The password starts as String.Empty. Because nothing else here changes it, the main,
            // backup and creation connection strings all carry the same value.
            strPassword = String.Empty;

            // End Log
            logger.Debug("============ DataBaseClass Constructor Ended ============");
        }

        //==========================================================
        // File 존재 하는지 확인
        //==========================================================
        private Boolean ExistDataFile(String fileName) {

            // Reports whether the file exists. As a side effect, each call on an existing file
            // sets its Hidden attribute, keeping the other attribute bits through the bitwise OR.
            logger.Debug("============ ExistDataFile Started ============");
            logger.Debug("fileName =====> " + fileName);

            // FileInfo reads the file state when Exists is first read. For a missing file the
            // method returns false before the Hidden step and the end log line.
            FileInfo fi = new FileInfo(fileName);
            if (!fi.Exists) {
                return false;
            }
            // Runs only once the file is known to exist. Exceptions here, for example from missing
            // rights to change attributes, are not caught and reach InitDB's caller.
            fi.Attributes |= FileAttributes.Hidden;

            logger.Debug("============ ExistDataFile Ended ============");

            return true;
        }

        //==========================================================
        // Database 초기화
        //==========================================================
        public Boolean InitDB() {

            // Sets up the main database in three steps, and each must succeed before the next.
            // First the file is ensured, then the connection string is set, then the tables are
            // ensured. It returns false at the first failure, and the later steps are not run.
            logger.Debug("============ InitDB Started ============");

            // A missing file is created empty through ADOX. An existing file is used as it is and
            // only marked hidden by ExistDataFile.
            if (!ExistDataFile(strFileName)) {
                if (!CreateDataFile(strFileName)) {
                    return false;
                }
            }

            // ConnectionDB only builds constr and always returns true, so this branch never
            // returns early. The first real open of the file happens inside ExistTable.
            if (!ConnectionDB()) {
                return false;
            }

            // Tables are created only when the file has no user tables at all. Any positive count,
            // even a count below six, skips creation entirely. So if an earlier InitDB stopped
            // midway through creation, later calls will not build the tables still missing.
            if (ExistTable() > 0) {
            }
            else {
                // Creates the six tables in a fixed order: user, inspector, project, note, file,
                // sign. The first failure returns false, and tables created before it stay in the
                // file. Example: if CreateNoteTable fails, user_info, inspector_info and
                // project_info exist, and the next InitDB sees a count of 3 and creates nothing.
                if (!CreateUserTable()) {
                    return false;
                }
                if (!CreateInspectorTable()) {
                    return false;
                }
                if (!CreateProjectTable()) {
                    return false;
                }
                if (!CreateNoteTable()) {
                    return false;
                }
                if (!CreateFileTable()) {
                    return false;
                }
                if (!CreateSignTable()) {
                    return false;
                }
            }

            // Reached only when the file exists, constr is set, and either tables were already
            // present or all six were created without error.
            logger.Debug("============ InitDB Ended ============");

            return true;
        }

        //==========================================================
        // Database Connection
        //==========================================================
        public Boolean ConnectionDB() {

            // Only stores the connection string in constr for later per-call connections. No
            // connection is opened or tested, which is why it has no failure path.
            logger.Debug("============ ConnectionDB Started ============");

            // Uses the Jet 4.0 OLE DB provider with read-write mode and the database password from
            // strPassword. ExistTable, the Create*Table methods and every query method read this
            // string.
            constr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFileName +
                    ";" + "Mode=ReadWrite;Jet OLEDB:DataBase Password=" + strPassword;

            // Nothing is held open after this method, so the first use of constr is where a wrong
            // path or password would show up.
            logger.Debug("============ ConnectionDB Ended ============");

            return true;
        }

        //==========================================================
        // Database Close
        //==========================================================
        public void CloseDB() {

            // CloseDB only writes two debug lines. Every main-database operation opens and
            // disposes its own connection, so no main connection stays open for it to close.
            logger.Debug("============ CloseDB Started ============");
            logger.Debug("============ CloseDB Ended ============");
        }

        //==========================================================
        // BackupDB Connection
        //==========================================================
        public Boolean ConnectionBkDB(String strPath) {
            // Opens the backup database that DataRecovery reads from. It returns true only when
            // both the connection and its command are ready in the fields.
            logger.Debug("============ Connection BackupDB Started ============");
            logger.Debug("Path =====> " + strPath);

            // The backup file is expected in a Data subfolder of the given path under the same
            // file name as the main database. Example: a path of D:\Backup gives
            // D:\Backup\Data\NoteData.accdb.
            String strBkFileName = strPath + "\\Data\\NoteData.accdb";
            try {
                // Same provider, mode and password as the main connection string. It differs only
                // in the data source.
                constrBk = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strBkFileName +
                        ";" + "Mode=ReadWrite;Jet OLEDB:DataBase Password=" + strPassword;

                // Unlike the main database, this connection is kept open after the method returns.
                // It stays open until CloseBkDB runs, either directly or from DataRecovery's
                // finally block.
                dbBkConnection = new OleDbConnection(constrBk);
                dbBkConnection.Open();

                // One command object is created and bound to the open backup connection.
                // DataRecovery later only changes its CommandText and runs it.
                dbBkCommand = new OleDbCommand();
                dbBkCommand.Connection = dbBkConnection;
            }
            catch (Exception ex) {
                logger.Error("[Error] ConnectionBkDB path = [" + strPath + "]", ex);
                logger.Error("[Error] ConnectionBkDB msg => " + ex.Message);
                logger.Error("[Error] ConnectionBkDB msg => " + ex.StackTrace);
                // Releases whatever was created before the failure. For example, if Open throws,
                // the connection exists but the command is still null, and CloseBkDB checks each
                // field for null.
                CloseBkDB();
                return false;
            }

            logger.Debug("============ Connection BackupDB Ended ============");

            return true;
        }

        //==========================================================
        // BackupDB Close
        //==========================================================
        public void CloseBkDB() {

            // Releases the backup objects in this order: command disposed, reader closed,
            // connection closed. Each step is skipped when its field is null. The fields keep
            // their references afterward, and the next ConnectionBkDB call replaces them.
            logger.Debug("============ Close BackupDB Started ============");

            if (dbBkCommand != null) {
                dbBkCommand.Dispose();
            }

            // The reader field is set only by DataRecovery. After a plain ConnectionBkDB and
            // CloseBkDB pair it is still null, or it still refers to a reader from an earlier run.
            // Closing an already closed reader has no effect.
            if (dbBkDataReader != null) {
                dbBkDataReader.Close();
            }

            // Closing the connection last means the reader and command are already released when
            // the file handle goes away.
            if (dbBkConnection != null) {
                dbBkConnection.Close();
            }

            logger.Debug("============ Close BackupDB Ended ============");
        }

        //==========================================================
        // File 생성
        //==========================================================
        private Boolean CreateDataFile(String fileName) {

            // Creates a new, empty database file at the given path and returns false only if an
            // exception is thrown. The tables are added later by InitDB through the Create*Table
            // methods.
            logger.Debug("============ CreateDataFile Started ============");
            logger.Debug("fileName =====> " + fileName);

            try {
                String connstr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName +
                                ";Jet OLEDB:Database Password=" + strPassword;

                // Looks up ADOX.Catalog by its COM ProgID at run time, so the project needs no
                // compile-time ADOX reference. The Create method is then called through reflection
                // with a Jet 4.0 connection string that includes the password.
                Type objClassType = Type.GetTypeFromProgID("ADOX.Catalog");
                // When the ProgID is not registered, the lookup returns null. In that case no file
                // is created, yet the method still returns true, and InitDB goes on to ExistTable,
                // which then cannot open the file.
                if (objClassType != null) {
                    object adox = Activator.CreateInstance(objClassType);
                    adox.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, adox,
                                                new object[] { "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";Jet OLEDB:Database Password=" + strPassword + ";" });

                    // Drops the runtime's references to the COM catalog object right away instead
                    // of waiting for garbage collection. The local is then cleared so nothing uses
                    // the released object.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(adox);
                    adox = null;
                }
            }
            catch(Exception ex) {
                logger.Error("[Error] CreateDataFile fileName = [" + fileName + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ CreateDataFile Ended ============");


            return true;
        }

        //==========================================================
        // Table 존재 여부 확인
        //==========================================================
        private int ExistTable() {
            // Returns how many user tables the main file holds, and InitDB uses it to decide
            // whether to create the schema. Example: a freshly created file gives 0, and a fully
            // set-up file gives 6.
            logger.Debug("============ ExistTable Started ============");

            DataTable dt = null;

            try {
                // Each call opens its own connection and disposes it on leaving the using block.
                // The schema table is built while the connection is open, so it can still be read
                // after the connection closes.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();
                    // The restriction array fills the fourth slot, the table type, with TABLE.
                    // This leaves out system tables and views, so the count covers only tables
                    // created by the program.
                    dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                }
            }
            catch (Exception ex) {
                // Open or schema errors are logged here and dt stays null, so a file that cannot
                // be opened reports the same 0 as an empty one.
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ ExistTable Ended ============");

            // A null schema table becomes 0, which sends InitDB into table creation. If the
            // failure was in opening the file, that creation fails too and InitDB returns false.
            return dt == null ? 0 : dt.Rows.Count;
        }

        //==========================================================
        // User Table 생성
        //==========================================================
        private Boolean CreateUserTable() {
            // user_info starts with an autoincrement id, so USER_ID, USER_NAME, SIGN_PASSWORD and
            // SIGN_FID sit at ordinals 1 to 4. SelectUsertList and SelectUserInfo read those
            // ordinals, so the column order here must stay in step with them. USER_ID is required
            // but carries no unique constraint.
            logger.Debug("============ CreateUserTable Started ============");
            
            // Create Table Command
            String query = "CREATE TABLE user_info " +
                            "(" +
                            "id AUTOINCREMENT PRIMARY KEY NOT NULL, " +
                            "USER_ID varchar(255) NOT NULL, " +
                            "USER_NAME varchar(255) NOT NULL, " +
                            "SIGN_PASSWORD varchar(255), " +
                            "SIGN_FID varchar(255)" +
                            ")";

            // Create Table
            try {
                // Like every Create*Table method, this opens a dedicated connection and runs a
                // single DDL statement. Any exception, including a table that already exists, is
                // logged and turned into false, which stops InitDB.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = query;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            logger.Debug("============ CreateUserTable Ended ============");

            return true;
        }

        //==========================================================
        // Project Table 생성
        //==========================================================
        private Boolean CreateProjectTable() {
            // project_info is keyed by PRJ_ID and has twenty columns, all text except SHARE and
            // SIBLING, which are INT. The select methods and DataRecovery read these columns by
            // ordinal 0 to 19 in this order, and read the two INT columns by name with GetInt32.
            // Dates are stored as text.
            logger.Debug("============ CreateProjectTable Starte ============");

            // Create Table Command
            String query = "CREATE TABLE project_info " +
                            "(" +
                            "PRJ_ID varchar(255) PRIMARY KEY NOT NULL, " +
                            "PRJ_CODE varchar(255), " +
                            "DESCRIPTION varchar(255), " +
                            "MAJOR_DEPT varchar(255), " +
                            "MANAGE_DEPT varchar(255), " +
                            "ORDER_DEPT varchar(255), " +
                            "PARTNER_1 varchar(255), " +
                            "PARTNER_2 varchar(255), " +
                            "PRJ_END_DATE varchar(255), " +
                            "PRJ_STRT_DATE varchar(255), " +
                            "SECURITY varchar(255), " +
                            "SHARE INT, " +
                            "SIBLING INT, " +
                            "STATUS varchar(255), " +
                            "STATUS2 varchar(255), " +
                            "TITLE varchar(255), " +
                            "TRANSFER_DATE varchar(255), " +
                            "AUTO_POLICY varchar(255), " +
                            "BUSINESS_NAME varchar(255), " +
                            "MANAGER_NAME varchar(255)" +
                            ")";

            // Create Table
            try {
                // A single DDL statement on its own connection. Failure returns false, and InitDB
                // then skips the note, file and sign tables.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = query;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            logger.Debug("============ CreateProjectTable Ended ============");

            return true;
        }

        //==========================================================
        // Note Table 생성
        //==========================================================
        private Boolean CreateNoteTable() {
            // note_info has an autoincrement id at ordinal 0, followed by fifteen data columns.
            // NOTE_ID and PRJ_ID are required, but NOTE_ID is not unique, so several rows can
            // share one note id. VERSION is the only integer data column and is read with
            // GetInt32.
            logger.Debug("============ CreateNoteTable Started ============");

            // Create Table Command
            String query = "CREATE TABLE note_info " +
                            "(" +
                            "id AUTOINCREMENT PRIMARY KEY NOT NULL, " +
                            "NOTE_ID varchar(255) NOT NULL, " +
                            "NOTE_CONTENT varchar(255), " +
                            "NOTE_FILE varchar(255), " +
                            "NOTE_TYPE varchar(255), " +
                            "VERSION INT, " +
                            "NOTE_TITLE varchar(255), " +
                            "DESCRIPTION varchar(255), " +
                            "PRJ_ID varchar(255) NOT NULL, " +
                            "USER_NAME varchar(255) NOT NULL, " +
                            "MODY_NAME varchar(255), " +
                            "NOTE_CRET_DATE varchar(255), " +
                            "NOTE_MODY_DATE varchar(255), " +
                            "STATUS varchar(255), " +
                            "STATUS2 varchar(255), " +
                            "PRESERVE_FILE varchar(255)" +
                            ")";

            // Create Table
            try {
                // Runs the note_info DDL on its own connection. Failure returns false, and InitDB
                // then skips the file and sign tables.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = query;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            logger.Debug("============ CreateNoteTable Ended ============");

            return true;
        }

        //==========================================================
        // File Table 생성
        //==========================================================
        private Boolean CreateFileTable() {
            // file_info is keyed by FILE_ID. FILE_SIZE is declared LONG, which in Access SQL is a
            // 32-bit integer, matching the GetInt32 calls that read it back. PATH, NAME and the
            // other fields are 255-character text.
            logger.Debug("============ CreateFileTable Started ============");

            // Create Table Command
            String query = "CREATE TABLE file_info " +
                            "(" +
                            "FILE_ID varchar(255) PRIMARY KEY NOT NULL, " +
                            "PRJ_ID varchar(255), " +
                            "FILE_REPOSITORY_CODE varchar(255), " +
                            "CONTENT_TYPE varchar(255), " +
                            "NAME varchar(255), " +
                            "ALIAS varchar(255), " +
                            "FILE_SIZE LONG, " +
                            "PATH varchar(255)," +
                            "REG_DATE varchar(255), " +
                            "MD5 varchar(255)" +
                            ")";

            // Create Table
            try {
                // Runs the file_info DDL on its own connection. Failure returns false, and InitDB
                // then skips the sign table.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = query;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            logger.Debug("============ CreateFileTable Ended ============");

            return true;
        }

        //==========================================================
        // Sign Table 생성
        //==========================================================
        private Boolean CreateSignTable() {
            // sign_info uses NOTE_ID as its primary key, so each note can have at most one sign
            // row. A second insert for the same note fails on the key.
            logger.Debug("============ CreateSignTable Started ============");

            // Create Table Command
            String query = "CREATE TABLE sign_info " +
                            "(" +
                            "NOTE_ID varchar(255) PRIMARY KEY NOT NULL, " +
                            "REQ_DATE varchar(255), " +
                            "SIGN_DATE varchar(255), " +
                            "SIGNER_NAME varchar(255), " +
                            "INSPECT_DATE varchar(255), " +
                            "INSPECTOR_NAME varchar(255)" +
                            ")";

            // Create Table
            try {
                // Last table in InitDB's order. Success here is what lets InitDB reach its final
                // true.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = query;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            logger.Debug("============ CreateSignTable Ended ============");

            return true;
        }
        //==========================================================
        // Inspector Table 생성
        //==========================================================
        private Boolean CreateInspectorTable() {
            // inspector_info has no autoincrement column, so its four columns sit at ordinals 0 to
            // 3. SelectInspectorList and SelectInspectorInfo rely on that. INSPECTOR_ID is the
            // key.
            logger.Debug("============ CreateInspectorTable Started ============");

            // Create Table Command
            String query = "CREATE TABLE inspector_info " +
                            "(" +
                            "INSPECTOR_ID varchar(255) PRIMARY KEY NOT NULL, " +
                            "INSPECTOR_NAME varchar(255), " +
                            "INSPECTOR_PASSWORD varchar(255), " +
                            "FILE_ID varchar(255)" +
                            ")";

            // Create Table
            try {
                // Runs the inspector_info DDL on its own connection. InitDB calls it second, right
                // after user_info, so a failure here stops creation of the remaining four tables.
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = query;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            logger.Debug("============ CreateInspectorTable Ended ============");

            return true;
        }
        //==========================================================
        // User Info 추가
        //==========================================================
        public void InsertUserInfo(StructUserInfo userInfo) {

            // Adds one user row and returns nothing; any error is only logged. The id column is
            // filled by autoincrement, so only the four data columns are sent.
            logger.Debug("============ InsertUserInfo(userInfo) Started ============");
            logger.Debug("userId =====> " + userInfo.UserId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "INSERT into user_info (USER_ID, USER_NAME, SIGN_PASSWORD, SIGN_FID) " +
                                        "values (@USER_ID, @USER_NAME, @SIGN_PASSWORD, @SIGN_FID)";

                        // OleDb ignores the names given to parameters and binds them by position.
                        // The AddWithValue calls therefore have to follow the order of the
                        // placeholders in the VALUES list, not the order of the names.
                        cmd.Parameters.AddWithValue("USER_ID", userInfo.UserId);
                        cmd.Parameters.AddWithValue("USER_NAME", userInfo.UserName);
                        cmd.Parameters.AddWithValue("SIGN_PASSWORD", userInfo.SignPassword);
                        cmd.Parameters.AddWithValue("SIGN_FID", userInfo.SignFid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] InsertUserInfo userId = [" + userInfo.UserId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ InsertUserInfo Ended ============");
        }
        //==========================================================
        // Inspector Info 추가
        //==========================================================
        public void InsertInspectorInfo(StructInspectorInfo inspectinfo) {
            // Adds one inspector row. A duplicate INSPECTOR_ID breaks the primary key, and the
            // error is only logged, since this method returns nothing.
            logger.Debug("============ InsertInspectorInfo(inspectinfo) Started ============");
            logger.Debug("inspectinfo id =====> " + inspectinfo.Id);
            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();
                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandText = "INSERT into inspector_info (INSPECTOR_ID, INSPECTOR_NAME, INSPECTOR_PASSWORD, FILE_ID) " +
                                        "values (@INSPECTOR_ID, @INSPECTOR_NAME, @INSPECTOR_PASSWORD, @FILE_ID)";

                        // Values bind by position to the four placeholders, in the order added.
                        // The name passed to AddWithValue has no effect on which placeholder
                        // receives the value.
                        cmd.Parameters.AddWithValue("INSPECTOR_ID", inspectinfo.Id);
                        cmd.Parameters.AddWithValue("INSPECTOR_NAME", inspectinfo.Name);
                        cmd.Parameters.AddWithValue("INSPECTOR_PASSWORD", inspectinfo.Password);
                        cmd.Parameters.AddWithValue("FIEL_ID", inspectinfo.FileId);

                        cmd.ExecuteNonQuery();
                    }
                }
           }
           catch (Exception ex) {
                logger.Error("[Error] InsertInspectorInfo id = [" + inspectinfo.Id + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }
            logger.Debug("============ InsertInspectorInfo Ended ============");
        }
        //==========================================================
        // Project Info 추가
        //==========================================================
        public Boolean InsertProjectInfo(StructProjectInfo projectInfo) {
            // Adds one project row and returns false on any error. A PRJ_ID that already exists
            // fails on the primary key, and the caller sees false.
            logger.Debug("============ InsertProjectInfo(projectInfo) Started ============");
            logger.Debug("prjid =====> " + projectInfo.PrjId);
            logger.Debug("PrjCode =====> " + projectInfo.PrjCode);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        //Insert 부분 
                        cmd.CommandText = "INSERT into project_info (" +
                                                                "PRJ_ID, " +
                                                                "PRJ_CODE, " +
                                                                "DESCRIPTION, " +
                                                                "MAJOR_DEPT, " +
                                                                "MANAGE_DEPT, " +
                                                                "ORDER_DEPT, " +
                                                                "PARTNER_1, " +
                                                                "PARTNER_2, " +
                                                                "PRJ_END_DATE, " +
                                                                "PRJ_STRT_DATE, " +
                                                                "SECURITY, " +
                                                                "SHARE, " +
                                                                "SIBLING, " +
                                                                "STATUS, " +
                                                                "STATUS2, " +
                                                                "TITLE, " +
                                                                "TRANSFER_DATE, " +
                                                                "AUTO_POLICY, " +
                                                                "BUSINESS_NAME, " +
                                                                "MANAGER_NAME" +
                                                                ") " +
                                        "values (@PRJ_ID, " +
                                                "@PRJ_CODE, " +
                                                "@DESCRIPTION, " +
                                                "@MAJOR_DEPT, " +
                                                "@MANAGE_DEPT, " +
                                                "@ORDER_DEPT, " +
                                                "@PARTNER_1, " +
                                                "@PARTNER_2, " +
                                                "@PRJ_END_DATE, " +
                                                "@PRJ_STRT_DATE, " +
                                                "@SECURITY, " +
                                                "@SHARE, " +
                                                "@SIBLING, " +
                                                "@STATUS, " +
                                                "@STATUS2, " +
                                                "@TITLE, " +
                                                "@TRANSFER_DATE, " +
                                                "@AUTO_POLICY, " +
                                                "@BUSINESS_NAME, " +
                                                "@MANAGER_NAME" +
                                                ")";

                        // Twenty values in the same order as the column list above. SHARE and
                        // SIBLING are sent as the struct's own values, and the rest are text
                        // columns.
                        cmd.Parameters.AddWithValue("@PRJ_ID", projectInfo.PrjId);
                        cmd.Parameters.AddWithValue("@PRJ_CODE", projectInfo.PrjCode);
                        cmd.Parameters.AddWithValue("@DESCRIPTION", projectInfo.Description);
                        cmd.Parameters.AddWithValue("@MAJOR_DEPT", projectInfo.MajorDept);
                        cmd.Parameters.AddWithValue("@MANAGE_DEPT", projectInfo.ManageDept);
                        cmd.Parameters.AddWithValue("@ORDER_DEPT", projectInfo.OrderDept);
                        cmd.Parameters.AddWithValue("@PARTNER_1", projectInfo.Partner1);
                        cmd.Parameters.AddWithValue("@PARTNER_2", projectInfo.Partner2);
                        cmd.Parameters.AddWithValue("@PRJ_END_DATE", projectInfo.prjEndDate);
                        cmd.Parameters.AddWithValue("@PRJ_STRT_DATE", projectInfo.prjStrtDate);
                        cmd.Parameters.AddWithValue("@SECURITY", projectInfo.Security);
                        cmd.Parameters.AddWithValue("@SHARE", projectInfo.Share);
                        cmd.Parameters.AddWithValue("@SIBLING", projectInfo.Sibling);
                        cmd.Parameters.AddWithValue("@STATUS", projectInfo.Status);
                        cmd.Parameters.AddWithValue("@STATUS2", projectInfo.Status2);
                        cmd.Parameters.AddWithValue("@TITLE", projectInfo.Title);
                        cmd.Parameters.AddWithValue("@TRANSFER_DATE", projectInfo.TransferDate);
                        cmd.Parameters.AddWithValue("@AUTO_POLICY", projectInfo.AutoPolicy);
                        cmd.Parameters.AddWithValue("@BUSINESS_NAME", projectInfo.BusinessName);
                        cmd.Parameters.AddWithValue("@MANAGER_NAME", projectInfo.ManagerName);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] InsertProjectInfo prjId = [" + projectInfo.PrjId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ InsertProjectInfo Ended ============");

            return true;
        }

        //==========================================================
        // Note Info 추가
        //==========================================================
        public Boolean InsertNoteInfo(StructNoteInfo noteInfo) {
            // Adds one note row and returns false on error. NOTE_CONTENT is not in the column
            // list, so new rows hold null there. The id column is generated by the database.
            logger.Debug("============ InsertNoteInfo(noteInfo) Started ============");
            logger.Debug("noteId =====> " + noteInfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        //Insert 부분 
                        cmd.CommandText = "INSERT into note_info (" +
                                                                "NOTE_ID, " +
                                                                "NOTE_FILE, " +
                                                                "NOTE_TYPE, " +
                                                                "VERSION, " +
                                                                "NOTE_TITLE, " +
                                                                "DESCRIPTION, " +
                                                                "PRJ_ID, " +
                                                                "USER_NAME, " +
                                                                "MODY_NAME, " +
                                                                "NOTE_CRET_DATE, " +
                                                                "NOTE_MODY_DATE, " +
                                                                "STATUS, " +
                                                                "STATUS2, " +
                                                                "PRESERVE_FILE) " +
                                        "values (@NOTE_ID, " +
                                                "@NOTE_FILE, " +
                                                "@NOTE_TYPE, " +
                                                "@VERSION, " +
                                                "@NOTE_TITLE, " +
                                                "@DESCRIPTION, " +
                                                "@PRJ_ID, " +
                                                "@USER_NAME, " +
                                                "@MODY_NAME, " +
                                                "@NOTE_CRET_DATE, " +
                                                "@NOTE_MODY_DATE, " +
                                                "@STATUS, " +
                                                "@STATUS2, " +
                                                "@PRESERVE_FILE" +
                                                ")";

                        // Fourteen values bound by position, matching the fourteen placeholders.
                        // VERSION goes to the only integer column in this insert.
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteInfo.NoteId);
                        cmd.Parameters.AddWithValue("@NOTE_FILE", noteInfo.NoteFile);
                        cmd.Parameters.AddWithValue("@NOTE_TYPE", noteInfo.NoteType);
                        cmd.Parameters.AddWithValue("@VERSION", noteInfo.Version);
                        cmd.Parameters.AddWithValue("@NOTE_TITLE", noteInfo.NoteTitle);
                        cmd.Parameters.AddWithValue("@DESCRIPTION", noteInfo.Description);
                        cmd.Parameters.AddWithValue("@PRJ_ID", noteInfo.PrjId);
                        cmd.Parameters.AddWithValue("@USER_NAME", noteInfo.UserName);
                        cmd.Parameters.AddWithValue("@MODY_NAME", noteInfo.ModyName);
                        cmd.Parameters.AddWithValue("@NOTE_CRET_DATE", noteInfo.NoteCretDate);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", noteInfo.NoteModyDate);
                        cmd.Parameters.AddWithValue("@STATUS", noteInfo.Status);
                        cmd.Parameters.AddWithValue("@STATUS2", noteInfo.Status2);
                        cmd.Parameters.AddWithValue("@PRESERVE_FILE", noteInfo.PreserveFile);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] InsertNoteInfo noteid = [" + noteInfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ InsertNoteInfo Ended ============");

            return true;
        }
        
        //==========================================================
        // File Info 추가
        //==========================================================
        public void InsertFileInfo(StructFileInfo fileInfo) {
            // Adds one file row. REG_DATE is taken from the local clock at insert time rather than
            // from the struct, and errors are only logged.
            logger.Debug("============ InsertFileInfo(fileInfo) Started ============");
            logger.Debug("fileid =====> " + fileInfo.FileId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        //Insert 부분 
                        cmd.CommandText = "INSERT into file_info (FILE_ID, PRJ_ID, FILE_REPOSITORY_CODE, CONTENT_TYPE, NAME, ALIAS, FILE_SIZE, PATH, REG_DATE, MD5) " +
                                            "values (@FILE_ID, @PRJ_ID, @FILE_REPOSITORY_CODE, @CONTENT_TYPE, @NAME, @ALIAS, @FILE_SIZE, @PATH, @REG_DATE, @MD5)";

                        // Ten values bound by position in VALUES order. FILE_ID must be new,
                        // because it is the table key.
                        cmd.Parameters.AddWithValue("@FILE_ID", fileInfo.FileId);
                        cmd.Parameters.AddWithValue("@PRJ_ID", fileInfo.PrjId);
                        cmd.Parameters.AddWithValue("@FILE_REPOSITORY_CODE", fileInfo.FileRepositoryCode);
                        cmd.Parameters.AddWithValue("@CONTENT_TYPE", fileInfo.ContentType);
                        cmd.Parameters.AddWithValue("@NAME", fileInfo.Name);
                        cmd.Parameters.AddWithValue("@ALIAS", fileInfo.Alias);
                        cmd.Parameters.AddWithValue("@FILE_SIZE", fileInfo.FileSize);
                        cmd.Parameters.AddWithValue("@PATH", fileInfo.Path);
                        // The format is fixed-width with a four-digit year and a 24-hour clock, so
                        // text comparisons of these strings follow time order.
                        cmd.Parameters.AddWithValue("@REG_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@MD5", fileInfo.Md5);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] InsertFileInfo fileid = [" + fileInfo.FileId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ InsertFileInfo Ended ============");
        }
        
        //==========================================================
        // Sign Info 추가
        //==========================================================
        public void InsertSignInfo(StructSignInfo signInfo) {
            // Adds the sign row for one note. Since NOTE_ID is the key of sign_info, a second call
            // for the same note fails and is only logged. The Update*Sign and UpdateInspectInfo
            // methods later fill in dates and names on this row.
            logger.Debug("============ InsertSignInfo(signInfo) Started ============");
            logger.Debug("noteid =====> " + signInfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        //Insert 부분 
                        cmd.CommandText = "INSERT into sign_info (NOTE_ID, REQ_DATE, SIGN_DATE, SIGNER_NAME, INSPECT_DATE, INSPECTOR_NAME) " +
                                            "values (@NOTE_ID, @REQ_DATE, @SIGN_DATE, @SIGNER_NAME, @INSPECT_DATE, @INSPECTOR_NAME)";

                        // Six values in the order of the placeholders. The dates and names are
                        // written as given, and later updates overwrite them.
                        cmd.Parameters.AddWithValue("@NOTE_ID", signInfo.NoteId);
                        cmd.Parameters.AddWithValue("@REQ_DATE", signInfo.ReqDate);
                        cmd.Parameters.AddWithValue("@SIGN_DATE", signInfo.SignDate);
                        cmd.Parameters.AddWithValue("@SIGNER_NAME", signInfo.SignerName);
                        cmd.Parameters.AddWithValue("@INSPECT_DATE", signInfo.InspectDate);
                        cmd.Parameters.AddWithValue("@INSPECTOR_NAME", signInfo.InspectorName);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] InsertSignInfo noteid = [" + signInfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ InsertSignInfo Ended ============");
        }
        
        //==========================================================
        // Project Info 변경
        //==========================================================
        public Boolean UpdateProjectInfo(StructProjectInfo projectinfo) {
            // Updates twelve project columns and returns false only on an exception. It leaves
            // SECURITY, SHARE, SIBLING, STATUS2, TRANSFER_DATE, AUTO_POLICY and MANAGER_NAME as
            // they were. A PRJ_ID with no row changes nothing and still returns true, because the
            // affected-row count is not checked.
            logger.Debug("============ UpdateProjectInfo(projectinfo) Started ============");
            logger.Debug("prjid =====> " + projectinfo.PrjId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE project_info SET " +
                                                                "PRJ_CODE = @PRJ_CODE, " +
                                                                "DESCRIPTION = @DESCRIPTION, " +
                                                                "MAJOR_DEPT = @MAJOR_DEPT, " +
                                                                "MANAGE_DEPT = @MANAGE_DEPT, " +
                                                                "ORDER_DEPT = @ORDER_DEPT, " +
                                                                "PARTNER_1 = @PARTNER_1, " +
                                                                "PARTNER_2 = @PARTNER_2, " +
                                                                "PRJ_END_DATE = @PRJ_END_DATE, " +
                                                                "PRJ_STRT_DATE = @PRJ_STRT_DATE, " +
                                                                "STATUS = @STATUS, " +
                                                                "TITLE = @TITLE, " +
                                                                "BUSINESS_NAME = @BUSINESS_NAME " +
                                        "WHERE PRJ_ID = @PRJ_ID";

                        // Parameters follow the SET list one by one. Positional binding means any
                        // reordering of the SET clause needs the same reordering here.
                        cmd.Parameters.AddWithValue("@PRJ_CODE", projectinfo.PrjCode);
                        cmd.Parameters.AddWithValue("@DESCRIPTION", projectinfo.Description);
                        cmd.Parameters.AddWithValue("@MAJOR_DEPT", projectinfo.MajorDept);
                        cmd.Parameters.AddWithValue("@MANAGE_DEPT", projectinfo.ManageDept);
                        cmd.Parameters.AddWithValue("@ORDER_DEPT", projectinfo.OrderDept);
                        cmd.Parameters.AddWithValue("@PARTNER_1", projectinfo.Partner1);
                        cmd.Parameters.AddWithValue("@PARTNER_2", projectinfo.Partner2);
                        cmd.Parameters.AddWithValue("@PRJ_END_DATE", projectinfo.prjEndDate);
                        cmd.Parameters.AddWithValue("@PRJ_STRT_DATE", projectinfo.prjStrtDate);
                        cmd.Parameters.AddWithValue("@STATUS", projectinfo.Status);
                        cmd.Parameters.AddWithValue("@TITLE", projectinfo.Title);
                        cmd.Parameters.AddWithValue("@BUSINESS_NAME", projectinfo.BusinessName);
                        // PRJ_ID is added last because its placeholder in the WHERE clause comes
                        // after all the SET placeholders.
                        cmd.Parameters.AddWithValue("@PRJ_ID", projectinfo.PrjId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateProjectInfo prjid = [" + projectinfo.PrjId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ UpdateProjectInfo Ended ============");

            return true;
        }
        
        //==========================================================
        // File Info 전체 삭제
        //==========================================================
        public void DeleteFileList(String prjid) {
            // Deletes every file row of one project. A project with no file rows is not an error.
            logger.Debug("============ DeleteFileList(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM file_info WHERE PRJ_ID = @PRJ_ID";

                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteFileList prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteFileList Ended ============");
        }
        
        //==========================================================
        // File Info 삭제
        //==========================================================
        public void DeleteFileInfo(String fileid) {
            logger.Debug("============ DeleteFileInfo(fileid) Ended ============");
            logger.Debug("fileid =====> " + fileid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // Deletes at most one row, because FILE_ID is the key of file_info.
                        cmd.CommandText = "DELETE FROM file_info WHERE FILE_ID = @FILE_ID";

                        cmd.Parameters.AddWithValue("@FILE_ID", fileid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteFileInfo fileid = [" + fileid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteFileInfo Ended ============");
        }
        
        //==========================================================
        // Project Info 삭제
        //==========================================================
        public void DeleteProjectInfo(String prjid) {
            // Removes only the project row. That project's notes, files and sign rows are left for
            // DeleteNoteInfoPrjId, DeleteFileList and DeleteSignInfoPrjid. DeleteSignInfoPrjid
            // finds its notes through note_info, so it has to run before DeleteNoteInfoPrjId, or
            // the sign rows stay behind.
            logger.Debug("============ DeleteProjectInfo(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM project_info WHERE PRJ_ID = @PRJ_ID";

                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteProjectInfo prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteProjectInfo Ended ============");
        }
        
        //==========================================================
        // Project Info 삭제
        //==========================================================
        public void DeleteProjectInfo(StructProjectInfo projectinfo) {
            // Same delete as the string overload, keyed by the struct's PrjId. The other struct
            // fields are not used.
            logger.Debug("============ DeleteProjectInfo(projectinfo) Started ============");
            logger.Debug("prjid =====> " + projectinfo.PrjId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM project_info WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", projectinfo.PrjId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteProjectInfo prjid = [" + projectinfo.PrjId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteProjectInfo Ended ============");
        }
        
        //==========================================================
        // Project Lock 
        //==========================================================
        public void LockProjectInfo(String status, String prjid) {
            // Writes the given status text into the project's STATUS2 column. The values used for
            // locked and unlocked come from the caller; this method stores whatever it receives.
            logger.Debug("============ LockProjectInfo(status, prjid) Started ============");
            logger.Debug("status =====> " + status + " : " + "prjid =====> " + prjid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE project_info SET STATUS2 = @STATUS2 WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@STATUS2", status);
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] LockProjectInfo status = [" + status + "], prjid = " + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ LockProjectInfo Ended ============");
        }
        
        //==========================================================
        // Project Lock 
        //==========================================================
        public void LockProjectInfo(StructProjectInfo projectinfo) {
            // Same STATUS2 update as the string overload, taking the value from
            // projectinfo.Status2.
            logger.Debug("============ LockProjectInfo(projectinfo) Started ============");
            logger.Debug("prjid =====> " + projectinfo.PrjId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE project_info SET STATUS2 = @STATUS2 WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@STATUS2", projectinfo.Status2);
                        cmd.Parameters.AddWithValue("@PRJ_ID", projectinfo.PrjId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] LockProjectInfo prjid = [" + projectinfo.PrjId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ LockProjectInfo Ended ============");
        }

        //==========================================================
        // Note Info 변경
        //==========================================================
        public void UpdateSaveNoteInfo(StructNoteInfo noteinfo) {
            // Refreshes only NOTE_MODY_DATE to the current local time. Only the NoteId of the
            // struct is read.
            logger.Debug("============ UpdateSaveNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // If several rows share the NOTE_ID, all of them get the new time, since
                        // NOTE_ID is not unique in note_info.
                        cmd.CommandText = "UPDATE note_info SET NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateSaveNoteInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateSaveNoteInfo Ended ============");
        }
        
        //==========================================================
        // Sign Info 변경
        //==========================================================
        public Boolean UpdateSignInfo(StructNoteInfo noteinfo) {
            // Stamps the signing time and signer name on a note's sign row and returns false only
            // on an exception. The row must already exist from InsertSignInfo, since an UPDATE
            // adds nothing. The signer name is taken from the note's UserName.
            logger.Debug("============ UpdateSignInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE sign_info SET SIGN_DATE = @SIGN_DATE, SIGNER_NAME = @SIGNER_NAME WHERE NOTE_ID = @NOTE_ID";
                        // The signing time comes from the local clock, in the same fixed-width
                        // format as the other stamps in this class.
                        cmd.Parameters.AddWithValue("@SIGN_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@SIGNER_NAME", noteinfo.UserName);
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateSignInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);

                return false;
            }

            logger.Debug("============ UpdateSignInfo Ended ============");

            return true;
        }
        
        //==========================================================
        // InspectSign Info 변경
        //==========================================================
        public Boolean UpdateInspectInfo(StructNoteInfo noteinfo, StructInspectorInfo inspectorinfo) {
            // Stamps the inspection time and the inspector's name on a note's sign row. It returns
            // true even when no sign row matched, because the affected-row count is not checked.
            logger.Debug("============ UpdateInspectInfo(noteinfo, inspectorinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE sign_info SET INSPECT_DATE = @INSPECT_DATE, INSPECTOR_NAME = @INSPECTOR_NAME WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@INSPECT_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The name comes from the inspector struct, and the row is chosen by the
                        // note struct, so the two arguments play different roles.
                        cmd.Parameters.AddWithValue("@INSPECTOR_NAME", inspectorinfo.Name);
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateInspectInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);

                return false;
            }

            logger.Debug("============ UpdateInspectInfo Ended ============");

            return true;
        }
        //==========================================================
        // Inspector Info 변경
        //==========================================================
        public void UpdateInspectorInfo(StructInspectorInfo inspectorinfo) {
            // Replaces the name, password and FILE_ID of one inspector row chosen by INSPECTOR_ID.
            // Errors are only logged.
            logger.Debug("============ UpdateInspectorInfo(inspectorinfo) Started ============");
            logger.Debug("inspector id =====> " + inspectorinfo.Id);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // The WHERE placeholder is last, so INSPECTOR_ID is the fourth parameter
                        // added.
                        cmd.CommandText = "UPDATE inspector_info SET INSPECTOR_NAME = @INSPECTOR_NAME, INSPECTOR_PASSWORD = @INSPECTOR_PASSWORD, FILE_ID = @FILE_ID WHERE INSPECTOR_ID = @INSPECTOR_ID";
                        cmd.Parameters.AddWithValue("@INSPECTOR_NAME", inspectorinfo.Name);
                        cmd.Parameters.AddWithValue("@INSPECTOR_PASSWORD", inspectorinfo.Password);
                        cmd.Parameters.AddWithValue("@FILE_ID", inspectorinfo.FileId);
                        cmd.Parameters.AddWithValue("@INSPECTOR_ID", inspectorinfo.Id);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateInspectorInfo inspector id = [" + inspectorinfo + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateInspectorInfo Ended ============");
        }
        //==========================================================
        // Sign Info 변경
        //==========================================================
        public void UpdateSignerInfo(StructUserInfo userinfo) {
            // Replaces the sign password and SIGN_FID of a user. USER_ID is not unique in
            // user_info, so every row with that id is updated.
            logger.Debug("============ UpdateSignerInfo(userinfo) Started ============");
            logger.Debug("userid =====> " + userinfo.UserId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE user_info SET SIGN_PASSWORD = @SIGN_PASSWORD, SIGN_FID = @SIGN_FID WHERE USER_ID = @USER_ID";
                        cmd.Parameters.AddWithValue("@SIGN_PASSWORD", userinfo.SignPassword);
                        cmd.Parameters.AddWithValue("@SIGN_FID", userinfo.SignFid);
                        cmd.Parameters.AddWithValue("@USER_ID", userinfo.UserId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateSignerInfo userid = [" + userinfo.UserId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateSignerInfo Ended ============");
        }
        //==========================================================
        // Sign Info 변경
        //==========================================================
        public void UpdateTimestampRequestSignInfo(StructNoteInfo noteinfo) {
            // Stores the current time as the request time on a note's sign row, leaving its other
            // columns unchanged.
            logger.Debug("============ UpdateTimestampRequestSignInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // Like the other sign updates, this expects the row to exist already. With
                        // no matching row nothing happens and no error is logged.
                        cmd.CommandText = "UPDATE sign_info SET REQ_DATE = @REQ_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@REQ_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateTimestampRequestSignInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateTimestampRequestSignInfo Ended ============");
        }
        
        //==========================================================
        // File Info 변경
        //==========================================================
        public void UpdateFileInfo(StructNoteInfo noteinfo, String fileid, int fileType) {
            // Renames one file row to the note title plus an extension chosen from fileType and
            // the note type. The note's own row is not changed.
            logger.Debug("============ UpdateFileInfo(noteinfo, fileid) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            logger.Debug("fileid =====> " + fileid);

            try {
                string extension;
                // A fileType of 1 picks the office extension from NoteType: "e" gives .xlsx, "w"
                // gives .docx, and any other value, including an empty or uppercase one, gives
                // .pptx. Every other fileType gives .pdf. Example: title Plan, type w, fileType 1
                // gives Plan.docx, and fileType 2 gives Plan.pdf.
                if (fileType == 1) {
                    if (noteinfo.NoteType == "e") {
                        extension = ".xlsx";
                    }
                    else if (noteinfo.NoteType == "w") {
                        extension = ".docx";
                    }
                    else {
                        extension = ".pptx";
                    }
                }
                else {
                    extension = ".pdf";
                }

                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE file_info SET NAME = @NAME WHERE FILE_ID = @FILE_ID";
                        // The title is used as it stands, with no check for characters that are
                        // invalid in file names.
                        cmd.Parameters.AddWithValue("@NAME", noteinfo.NoteTitle + extension);
                        cmd.Parameters.AddWithValue("@FILE_ID", fileid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateFileInfo noteid = [" + noteinfo.NoteId + "] , fileid = [" + fileid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }
            
            logger.Debug("============ UpdateFileInfo Ended ============");
        }

        //==========================================================
        // Note Info 변경
        //==========================================================
        public Boolean UpdateNoteInfo(StructNoteInfo noteinfo) {
            // Updates only title, description and creation date of a note and returns false on an
            // exception. NOTE_CRET_DATE also decides the ordering in SelectNoteList, so changing
            // it can move the note in that list.
            logger.Debug("============ UpdateNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // Four placeholders, with NOTE_ID in the WHERE clause last, matching the
                        // order of the AddWithValue calls below.
                        cmd.CommandText = "UPDATE note_info SET NOTE_TITLE = @NOTE_TITLE, DESCRIPTION = @DESCRIPTION, NOTE_CRET_DATE = @NOTE_CRET_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_TITLE", noteinfo.NoteTitle);
                        cmd.Parameters.AddWithValue("@DESCRIPTION", noteinfo.Description);
                        cmd.Parameters.AddWithValue("@NOTE_CRET_DATE", noteinfo.NoteCretDate);
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Eror] UpdateNoteInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);

                return false;
            }

            logger.Debug("============ UpdateNoteInfo Ended ============");

            return true;
        }
        
        //==========================================================
        // Note Info 변경
        //==========================================================
        public Boolean UpdateNoteInfoAll(StructNoteInfo noteinfo) {
            // Rewrites eleven note columns from the struct. It leaves VERSION, NOTE_CONTENT and
            // STATUS2 as they were, and PRJ_ID can be changed here as well. Its log lines carry
            // the UpdateNoteInfo label, the same as the narrower method above.
            logger.Debug("============ UpdateNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE note_info SET " +
                                            "NOTE_FILE = @NOTE_FILE, " +
                                            "NOTE_TYPE = @NOTE_TYPE, " +
                                            "NOTE_TITLE = @NOTE_TITLE, " +
                                            "DESCRIPTION = @DESCRIPTION, " +
                                            "PRJ_ID = @PRJ_ID, " +
                                            "USER_NAME = @USER_NAME, " +
                                            "MODY_NAME = @MODY_NAME, " +
                                            "NOTE_CRET_DATE = @NOTE_CRET_DATE, " +
                                            "NOTE_MODY_DATE = @NOTE_MODY_DATE, " +
                                            "STATUS = @STATUS, " +
                                            "PRESERVE_FILE = @PRESERVE_FILE " +
                                        "WHERE NOTE_ID = @NOTE_ID";


                        // Eleven SET values, then NOTE_ID, in placeholder order. NOTE_MODY_DATE is
                        // written from the struct here instead of being stamped with the current
                        // time.
                        cmd.Parameters.AddWithValue("@NOTE_FILE", noteinfo.NoteFile);
                        cmd.Parameters.AddWithValue("@NOTE_TYPE", noteinfo.NoteType);
                        cmd.Parameters.AddWithValue("@NOTE_TITLE", noteinfo.NoteTitle);
                        cmd.Parameters.AddWithValue("@DESCRIPTION", noteinfo.Description);
                        cmd.Parameters.AddWithValue("@PRJ_ID", noteinfo.PrjId);
                        cmd.Parameters.AddWithValue("@USER_NAME", noteinfo.UserName);
                        cmd.Parameters.AddWithValue("@MODY_NAME", noteinfo.ModyName);
                        cmd.Parameters.AddWithValue("@NOTE_CRET_DATE", noteinfo.NoteCretDate);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", noteinfo.NoteModyDate);
                        cmd.Parameters.AddWithValue("@STATUS", noteinfo.Status);
                        cmd.Parameters.AddWithValue("@PRESERVE_FILE", noteinfo.PreserveFile);
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Eror] UpdateNoteInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);

                return false;
            }

            logger.Debug("============ UpdateNoteInfo Ended ============");

            return true;
        }

        //==========================================================
        // Note Status
        //==========================================================
        public void UpdateNoteStatus(StructNoteInfo noteinfo) {
            // Sets the note's STATUS from the struct and stamps NOTE_MODY_DATE with the current
            // time in one statement.
            logger.Debug("============ UpdateNoteStatus(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE note_info SET STATUS = @STATUS, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@STATUS", noteinfo.Status);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdateNoteStatus noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateNoteStatus Ended ============");
        }
        
        //==========================================================
        // File Status
        //==========================================================
        public void UpdatePreserveFileNoteInfo(StructNoteInfo noteinfo) {
            // Sets PRESERVE_FILE from the struct and stamps NOTE_MODY_DATE with the current time.
            // Errors are only logged.
            logger.Debug("============ UpdatePreserveFileNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE note_info SET PRESERVE_FILE = @PRESERVE_FILE, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@PRESERVE_FILE", noteinfo.PreserveFile);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] UpdatePreserveFileNoteInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ UpdatePreserveFileNoteInfo Ended ============");
        }
        
        //==========================================================
        // Note Info 전체 삭제
        //==========================================================
        public void DeleteNoteInfoPrjId(String prjid) {
            // Deletes every note of a project. Their sign rows are left in sign_info, and
            // DeleteSignInfoPrjid has to run before this call to find them.
            logger.Debug("============ DeleteNoteInfoPrjId(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM note_info WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteNoteInfoPrjId prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteNoteInfoPrjId Ended ============");
        }

        //==========================================================
        // Note Info 삭제
        //==========================================================
        public void DeleteNoteInfoNoteId(String noteid) {
            // Deletes all rows carrying the given NOTE_ID, which can be more than one, since the
            // column is not unique. The sign row is left for DeleteSignInfo.
            logger.Debug("============ DeleteNoteInfoNoteId(noteid) Started ============");
            logger.Debug("noteid =====> " + noteid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM note_info WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteNoteInfoNoteId noteid = [" + noteid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }
            logger.Debug("============ DeleteNoteInfoNoteId Ended ============");
        }
        //==========================================================
        // Note Info 삭제
        //==========================================================
        public void DeleteNoteInfo(StructNoteInfo noteinfo) {
            // Same delete as DeleteNoteInfoNoteId, with the id taken from the struct.
            logger.Debug("============ DeleteNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM note_info WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteNoteInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteNoteInfo Ended ============");
        }

        //==========================================================
        // Sign Info 삭제
        //==========================================================
        public void DeleteSignInfo(StructNoteInfo noteinfo) {
            // Deletes the sign row of one note, taking the id from the struct. Because NOTE_ID is
            // the sign_info key, at most one row is removed.
            logger.Debug("============ DeleteSignInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteSignInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteSignInfo Ended ============");
        }

        /// <summary>
        /// String overload of the same delete, for callers that hold only the note id.
        /// </summary>
        public void DeleteSignInfo(String noteid) {
            logger.Debug("============ DeleteSignInfo(noteid) Started ============");
            logger.Debug("noteid =====> " + noteid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "DELETE FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteSignInfo noteid = [" + noteid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ DeleteSignInfo Ended ============");
        }
        //==========================================================
        // Sign Info 삭제
        //==========================================================
        public void DeleteSignInfoPrjid(String prjid) {
            // Deletes the sign rows of every note in a project. It first reads the project's notes
            // from note_info, then deletes sign_info rows one note id at a time. Errors are only
            // logged, so a failure partway through leaves the earlier deletes in place.
            logger.Debug("============ DeleteSignInfoPrjid(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            // The list collects the notes before any delete runs, because the reader has to be
            // finished and closed before the same command can run again.
            List<StructNoteInfo> noteList = new List<StructNoteInfo>();

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // The ORDER BY has no effect on the result, since every row found is
                        // deleted anyway. It matches the query used by SelectNoteList.
                        cmd.CommandText = "SELECT * FROM note_info WHERE PRJ_ID = @PRJ_ID ORDER BY NOTE_CRET_DATE DESC";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            // Clearing the parameters once the reader is open leaves the
                            // collection empty for the delete loop, which adds exactly one
                            // parameter per note.
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                StructNoteInfo noteinfo;
                                while (oleDbReader.Read()) {
                                    // The struct local has to have every field assigned before it
                                    // can be added, so the fields with no column below are set to
                                    // string.Empty. Only NoteId is used by the deletes.
                                    noteinfo.NoteId = oleDbReader[1].ToString();
                                    noteinfo.NoteContent = oleDbReader[2].ToString();
                                    noteinfo.NoteFile = oleDbReader[3].ToString();
                                    noteinfo.NoteType = oleDbReader[4].ToString();
                                    // GetInt32 throws on a null VERSION. That exception reaches
                                    // the catch before the delete loop starts, so no sign rows are
                                    // removed for the project.
                                    noteinfo.Version = oleDbReader.GetInt32(oleDbReader.GetOrdinal("VERSION"));
                                    noteinfo.NoteTitle = oleDbReader[6].ToString();
                                    noteinfo.Description = oleDbReader[7].ToString();
                                    noteinfo.PrjId = oleDbReader[8].ToString();
                                    noteinfo.UserName = oleDbReader[9].ToString();
                                    noteinfo.ModyName = oleDbReader[10].ToString();
                                    noteinfo.NoteCretDate = oleDbReader[11].ToString();
                                    noteinfo.NoteModyDate = oleDbReader[12].ToString();
                                    noteinfo.Status = oleDbReader[13].ToString();
                                    noteinfo.Status2 = oleDbReader[14].ToString();
                                    noteinfo.PreserveFile = oleDbReader[15].ToString();
                                    noteinfo.OrgFileName = string.Empty;
                                    noteinfo.PdfFileName = string.Empty;
                                    noteinfo.ModifierId = string.Empty;
                                    noteinfo.Inspector = string.Empty;
                                    noteinfo.LockerId = string.Empty;
                                    noteinfo.LockerName = string.Empty;
                                    noteinfo.RegDate = string.Empty;

                                    noteList.Add(noteinfo);
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                            }

                            // This close also runs after the close in the else branch; closing a
                            // closed reader has no effect. The using block disposes the reader in
                            // any case.
                            oleDbReader.Close();
                        }

                        // One DELETE per note. Example: a project with three notes runs three
                        // deletes, and notes without a sign row simply affect nothing.
                        for (int i = 0; i < noteList.Count; i++) {
                            cmd.CommandText = "DELETE FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                            cmd.Parameters.AddWithValue("@NOTE_ID", noteList[i].NoteId);
                            cmd.ExecuteNonQuery();
                            // Clearing after each run stops parameters from piling up. Without it,
                            // the second delete would receive the first note id at the single
                            // placeholder, because binding is by position.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] DeleteSignInfoPrjid prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }
            finally {
                // The list is local and emptied here on both paths; it holds no state after the
                // call.
                noteList.Clear();
            }

            logger.Debug("============ DeleteSignInfoPrjid Ended ============");
        }
        
        //==========================================================
        // Note Lock 
        //==========================================================
        public void LockNoteInfoPrjId(String status, String prjid) {
            // Sets STATUS2 and stamps NOTE_MODY_DATE on every note of a project in one statement.
            // LockProjectInfo sets the project row's own STATUS2 separately.
            logger.Debug("============ LockNoteInfoPrjId(status, prjid) Started ============");
            logger.Debug("status =====> " + status);
            logger.Debug("prjid =====> " + prjid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE note_info SET STATUS2 = @STATUS2, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@STATUS2", status);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] LockNoteInfoPrjId status = [" + status + "], prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ LockNoteInfoPrjId Ended ============");
        }
        
        //==========================================================
        // Note Lock 
        //==========================================================
        public void LockNoteInfoNoteId(String status, String noteid) {
            // Same STATUS2 and time update as LockNoteInfoPrjId, but limited to rows with one
            // NOTE_ID.
            logger.Debug("============ LockNoteInfoNoteId(status, noteid) Started ============");
            logger.Debug("status =====> " + status);
            logger.Debug("noteid =====> " + noteid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE note_info SET STATUS2 = @STATUS2, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@STATUS2", status);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteid);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] LockNoteInfoNoteId status = [" + status + "], noteid = [" + noteid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ LockNoteInfoNoteId Ended ============");
        }
        //==========================================================
        // Note Lock 
        //==========================================================
        public void LockNoteInfo(StructNoteInfo noteinfo) {
            // Same update as LockNoteInfoNoteId, taking the status from noteinfo.Status2.
            logger.Debug("============ LockNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "UPDATE note_info SET STATUS2 = @STATUS2, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@STATUS2", noteinfo.Status2);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] LockNoteInfo noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ LockNoteInfo Ended ============");
        }

        //==========================================================
        // Note이동
        //==========================================================
        public void MoveNoteInfo(StructNoteInfo noteinfo, String prjId) {
            // Moves a note and its file row to another project in two separate statements, each
            // with its own connection and try block. A failure in the first step is logged, and
            // the second step still runs, so the two tables can end up pointing at different
            // projects.
            logger.Debug("============ MoveNoteInfo(noteinfo, prjid) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            logger.Debug("prjid =====> " + prjId);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // Moving also counts as a modification, so NOTE_MODY_DATE is stamped with
                        // the current time.
                        cmd.CommandText = "UPDATE note_info SET PRJ_ID = @PRJ_ID, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjId);
                        cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] MoveNoteInfo prjId = [" + prjId + "], noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        // The note's NOTE_FILE value is used as the FILE_ID of its file row. This
                        // is how a note's document follows it to the new project.
                        cmd.CommandText = "UPDATE file_info SET PRJ_ID = @PRJ_ID WHERE FILE_ID = @FILE_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjId);
                        cmd.Parameters.AddWithValue("@FILE_ID", noteinfo.NoteFile);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] MoveFileInfo prjId = [" + prjId + "], noteid = [" + noteinfo.NoteId + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }
            logger.Debug("============ MoveNoteInfo Ended ============");
        }
        public Boolean SelectUsertList(List<StructUserInfo> userList)
        {
            // Appends every user row to the given list without clearing it first. It returns false
            // when the table is empty or on an error; in the error case, rows read before the
            // failure are already in the list.
            logger.Debug("============ SelectUsertList(userList) Started ============");

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        cmd.Connection = conn;

                        // The unfiltered SELECT * returns columns in table order, which the
                        // ordinals below depend on.
                        cmd.CommandText = "SELECT * FROM user_info";

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader())
                        {
                            if (oleDbReader.HasRows)
                            {
                                StructUserInfo userInfo;
                                while (oleDbReader.Read())
                                {
                                    // Ordinal 0 is the autoincrement id, so the four struct fields
                                    // come from ordinals 1 to 4.
                                    userInfo.UserId = oleDbReader[1].ToString();
                                    userInfo.UserName = oleDbReader[2].ToString();
                                    userInfo.SignPassword = oleDbReader[3].ToString();
                                    userInfo.SignFid = oleDbReader[4].ToString();

                                    // The struct is copied into the list, so reassigning the same
                                    // local on the next row does not change entries already added.
                                    userList.Add(userInfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("[Error] SelectUsertList", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectUsertList Ended ============");

            return true;
        }

        //==========================================================
        // User Info 조회
        //==========================================================
        public Boolean SelectUserInfo(ref StructUserInfo userinfo, String UserName)
        {
            // Loads the first user whose USER_NAME matches into the ref struct. On no match or an
            // error it returns false and leaves the struct as it was. The UserId logged at the
            // start is whatever the caller passed in.
            logger.Debug("============ SelectUserInfo Started ============");
            logger.Debug("userid =====> " + userinfo.UserId);
            logger.Debug("username =====> " + UserName);

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM user_info WHERE USER_NAME = @USER_NAME";
                        cmd.Parameters.AddWithValue("@USER_NAME", UserName);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader())
                        {
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows)
                            {
                                // Only the first row is read, so when several users share a name,
                                // the one the provider returns first is used.
                                oleDbReader.Read();

                                userinfo.UserId = oleDbReader[1].ToString();
                                userinfo.UserName = oleDbReader[2].ToString();
                                userinfo.SignPassword = oleDbReader[3].ToString();
                                userinfo.SignFid = oleDbReader[4].ToString();
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }

                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("[Error] SelectUserInfo userid = [" + userinfo.UserId + "], username = [" + UserName + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectUserInfo Ended ============");

            return true;
        }
        public Boolean SelectInspectorList(List<StructInspectorInfo> inspectorList)
        {
            // Appends every inspector row to the list without clearing it. An empty table returns
            // false.
            logger.Debug("============ SelectInspectorList(inspectorList) Started ============");

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM inspector_info";

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader())
                        {
                            if (oleDbReader.HasRows)
                            {
                                StructInspectorInfo inspectorinfo;
                                while (oleDbReader.Read())
                                {
                                    // inspector_info has no id column, so reading starts at
                                    // ordinal 0 with INSPECTOR_ID.
                                    inspectorinfo.Id = oleDbReader[0].ToString();
                                    inspectorinfo.Name = oleDbReader[1].ToString();
                                    inspectorinfo.Password = oleDbReader[2].ToString();
                                    inspectorinfo.FileId = oleDbReader[3].ToString();

                                    inspectorList.Add(inspectorinfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("[Error] SelectInspectorList", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectInspectorList Ended ============");

            return true;
        }

        //==========================================================
        // Inspector Info 조회
        //==========================================================
        public Boolean SelectInspectorInfo(ref StructInspectorInfo inspectorinfo, ref int iCount, String UserName) {
            // Loads the first inspector whose name matches into the ref struct. iCount reports the
            // outcome next to the return value: 1 when found, 0 when no row matches, and -1 on an
            // exception. The struct is untouched unless a row was found.
            logger.Debug("============ SelectInspectorInfo(inspectorinfo) Started ============");

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM inspector_info WHERE INSPECTOR_NAME = @INSPECTOR_NAME";
                        cmd.Parameters.AddWithValue("@INSPECTOR_NAME", UserName);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                // Only the first matching row is read, even though INSPECTOR_NAME
                                // is not unique.
                                oleDbReader.Read();

                                inspectorinfo.Id = oleDbReader[0].ToString();
                                inspectorinfo.Name = oleDbReader[1].ToString();
                                inspectorinfo.Password = oleDbReader[2].ToString();
                                inspectorinfo.FileId = oleDbReader[3].ToString();
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                // Zero marks a completed lookup with no match, which callers can
                                // tell apart from the -1 of a failed one.
                                iCount = 0;

                                return false;
                            }
                            oleDbReader.Close();
                            // Set only after the fields are read, so 1 always goes with a filled
                            // struct.
                            iCount = 1;
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectInspectorInfo", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                // Set in the catch, so any exception, including one while opening the connection,
                // reports -1.
                iCount = -1;
                return false;
            }

            logger.Debug("============ SelectInspectorInfo Ended ============");

            return true;
        }

        //==========================================================
        // 프로젝트 수 확인
        //==========================================================
        public int SelectProjectCount() {
            // Returns the number of project rows, or 0 when the query fails, so an empty table and
            // a failure give the same result.
            logger.Debug("============ SelectProjectCount Started ============");

            int iCount = 0;

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT COUNT(*) FROM project_info";

                        // COUNT(*) comes back from the Jet provider as a 32-bit integer, which is
                        // what the direct cast to int expects.
                        iCount = (int)cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectProjectCount", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ SelectProjectCount Ended ============");

            return iCount;
        }

        //==========================================================
        // 프로젝트 리스트 조회
        //==========================================================
        public Boolean SelectProejctList(List<StructProjectInfo> projectList) {
            // Refills the list with every project row and returns false when there are none.
            // Because the list is cleared first, a false result leaves it empty, except for rows
            // already added before an exception.
            logger.Debug("============ SelectProejctList(projectList) Started ============");

            projectList.Clear();

            try {
                using( OleDbConnection conn = new OleDbConnection(constr) ) {
                    conn.Open();

                    using(OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM project_info";

                        using(OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            
                            if( oleDbReader.HasRows ) {
                                StructProjectInfo prjInfo;
                                while( oleDbReader.Read() ) {
                                    
                                    // Ordinals follow the column order of project_info as created:
                                    // 0 PRJ_ID up to 19 MANAGER_NAME. Ordinals 11 and 12 are the
                                    // two INT columns and are read by name instead.
                                    prjInfo.PrjId = oleDbReader[0].ToString();
                                    prjInfo.PrjCode = oleDbReader[1].ToString();
                                    prjInfo.Description = oleDbReader[2].ToString();
                                    prjInfo.MajorDept = oleDbReader[3].ToString();
                                    prjInfo.ManageDept = oleDbReader[4].ToString();
                                    prjInfo.OrderDept = oleDbReader[5].ToString();
                                    prjInfo.Partner1 = oleDbReader[6].ToString();
                                    prjInfo.Partner2 = oleDbReader[7].ToString();
                                    prjInfo.prjEndDate = oleDbReader[8].ToString();
                                    prjInfo.prjStrtDate = oleDbReader[9].ToString();
                                    prjInfo.Security = oleDbReader[10].ToString();
                                    // GetInt32 throws on a null SHARE or SIBLING. The catch then
                                    // returns false for the whole list.
                                    prjInfo.Share = oleDbReader.GetInt32(oleDbReader.GetOrdinal("SHARE"));
                                    prjInfo.Sibling = oleDbReader.GetInt32(oleDbReader.GetOrdinal("SIBLING"));
                                    prjInfo.Status = oleDbReader[13].ToString();
                                    prjInfo.Status2 = oleDbReader[14].ToString();
                                    prjInfo.Title = oleDbReader[15].ToString();
                                    prjInfo.TransferDate = oleDbReader[16].ToString();
                                    prjInfo.AutoPolicy = oleDbReader[17].ToString();
                                    prjInfo.BusinessName = oleDbReader[18].ToString();
                                    prjInfo.ManagerName = oleDbReader[19].ToString();
                                    // These struct fields have no column here; they are set to
                                    // empty strings so the local is fully assigned before it is
                                    // added.
                                    prjInfo.StorageId = string.Empty;
                                    prjInfo.LockerId = string.Empty;
                                    prjInfo.LockerName = string.Empty;


                                    projectList.Add(prjInfo);
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch( Exception ex ) {
                logger.Error("[Error] SelectProejctList", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectProejctList Ended ============");

            return true;
        }
        
        //==========================================================
        // 문서 count 확인
        //==========================================================
        public int SelectFileCount(String prjid) {
            // Counts the file rows of one project. It returns 0 on failure, and in that case only
            // the exception is logged.
            logger.Debug("============ SelectFileCount(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            int iCount = 0;

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT COUNT(*) FROM file_info WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        // The provider returns COUNT(*) as a 32-bit integer, so the cast matches
                        // the value it gets.
                        iCount = (int)cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectFileCount prjid = [" + prjid + "]", ex);
            }

            logger.Debug("============ SelectFileCount Ended ============");

            return iCount;
        }
        
        //==========================================================
        // Note count 확인
        //==========================================================
        public int SelectNoteCount(String prjid) {
            // Counts the note rows of one project. It returns 0 both when there are none and when
            // the query fails.
            logger.Debug("============ SelectNoteCount(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            int iCount = 0;

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT COUNT(*) FROM note_info WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        iCount = (int)cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectNoteCount prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
            }

            logger.Debug("============ SelectNoteCount Ended ============");

            return iCount;
        }

        //==========================================================
        // Note 리스트 조회
        //==========================================================
        public Boolean SelectNoteList(List<StructNoteInfo> noteList, String prjid){
            // Refills the list with the project's notes, newest creation date first, and returns
            // false when the project has none. The list is cleared first.
            logger.Debug("============ SelectNoteList(notelist, prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            noteList.Clear();

            try {
            
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        cmd.Connection = conn;

                        // NOTE_CRET_DATE is a text column, so the order is by string comparison.
                        // It follows time order only when every stored value uses the same
                        // fixed-width format.
                        cmd.CommandText = "SELECT * FROM note_info WHERE PRJ_ID = @PRJ_ID ORDER BY NOTE_CRET_DATE DESC";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        using(OleDbDataReader oleDbReader = cmd.ExecuteReader()){
                            
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows){
                                StructNoteInfo noteinfo;
                                while (oleDbReader.Read()){
                                    // Ordinal 0 is the autoincrement id, so NOTE_ID starts at 1.
                                    // Ordinal 5 is VERSION, which is read by name with GetInt32; a
                                    // null VERSION throws and makes the method return false.
                                    noteinfo.NoteId = oleDbReader[1].ToString();
                                    noteinfo.NoteContent = oleDbReader[2].ToString();
                                    noteinfo.NoteFile = oleDbReader[3].ToString();
                                    noteinfo.NoteType = oleDbReader[4].ToString();
                                    noteinfo.Version = oleDbReader.GetInt32(oleDbReader.GetOrdinal("VERSION"));
                                    noteinfo.NoteTitle = oleDbReader[6].ToString();
                                    noteinfo.Description = oleDbReader[7].ToString();
                                    noteinfo.PrjId = oleDbReader[8].ToString();
                                    noteinfo.UserName = oleDbReader[9].ToString();
                                    noteinfo.ModyName = oleDbReader[10].ToString();
                                    noteinfo.NoteCretDate = oleDbReader[11].ToString();
                                    noteinfo.NoteModyDate = oleDbReader[12].ToString();
                                    noteinfo.Status = oleDbReader[13].ToString();
                                    noteinfo.Status2 = oleDbReader[14].ToString();
                                    noteinfo.PreserveFile = oleDbReader[15].ToString();
                                    // Fields with no note_info column are set to empty strings,
                                    // which completes the struct before it is added.
                                    noteinfo.OrgFileName = string.Empty;
                                    noteinfo.PdfFileName = string.Empty;
                                    noteinfo.ModifierId = string.Empty;
                                    noteinfo.Inspector = string.Empty;
                                    noteinfo.LockerId = string.Empty;
                                    noteinfo.LockerName = string.Empty;
                                    noteinfo.RegDate = string.Empty;
                                    
                                    noteList.Add(noteinfo);
                                }
                            } else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectNoteList prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectNoteList Ended ============");

            return true;
        }

        //==========================================================
        // 관련 문서 리스트 조회
        //==========================================================
        public Boolean SelectFileList(List<StructFileInfo> fileList, String prjid) {
            // Refills the list with the file rows of one project and returns false when there are
            // none. The list is cleared first.
            logger.Debug("============ SelectFileList(filelist, prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            fileList.Clear();

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM file_info WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {

                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                StructFileInfo fileinfo;
                                while (oleDbReader.Read()) {
                                    // file_info has no id column, so ordinals 0 to 9 map straight
                                    // onto the ten columns in creation order.
                                    fileinfo.FileId = oleDbReader[0].ToString();
                                    fileinfo.PrjId = oleDbReader[1].ToString();
                                    fileinfo.FileRepositoryCode = oleDbReader[2].ToString();
                                    fileinfo.ContentType = oleDbReader[3].ToString();
                                    fileinfo.Name = oleDbReader[4].ToString();
                                    fileinfo.Alias = oleDbReader[5].ToString();
                                    // FILE_SIZE is an Access LONG, a 32-bit integer, so GetInt32
                                    // reads it; a null size throws and makes the method return
                                    // false.
                                    fileinfo.FileSize = oleDbReader.GetInt32(oleDbReader.GetOrdinal("FILE_SIZE"));
                                    fileinfo.Path = oleDbReader[7].ToString();
                                    fileinfo.RegDate = oleDbReader[8].ToString();
                                    fileinfo.Md5 = oleDbReader[9].ToString();

                                    fileList.Add(fileinfo);
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectFileList prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            
            logger.Debug("============ SelectFileList Ended ============");

            return true;
        }
        
        //==========================================================
        // Project Info 조회
        //==========================================================
        public Boolean SelectProjectInfo(ref StructProjectInfo projectinfo, String prjid) {
            // Loads one project into the ref struct and returns false when no row matches. PRJ_ID
            // is the key, so the loop reads at most one row. The struct fields with no column,
            // such as StorageId, keep the caller's values.
            logger.Debug("============ SelectProjectInfo(projectinfo, prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM project_info WHERE PRJ_ID = @PRJ_ID";
                        cmd.Parameters.AddWithValue("@PRJ_ID", prjid);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                while (oleDbReader.Read()) {
                                    projectinfo.PrjId = oleDbReader[0].ToString();
                                    projectinfo.PrjCode = oleDbReader[1].ToString();
                                    projectinfo.Description = oleDbReader[2].ToString();
                                    projectinfo.MajorDept = oleDbReader[3].ToString();
                                    projectinfo.ManageDept = oleDbReader[4].ToString();
                                    projectinfo.OrderDept = oleDbReader[5].ToString();
                                    projectinfo.Partner1 = oleDbReader[6].ToString();
                                    projectinfo.Partner2 = oleDbReader[7].ToString();
                                    projectinfo.prjEndDate = oleDbReader[8].ToString();
                                    projectinfo.prjStrtDate = oleDbReader[9].ToString();
                                    projectinfo.Security = oleDbReader[10].ToString();
                                    // The two INT columns are read by name; a null in either
                                    // throws and the method returns false.
                                    projectinfo.Share = oleDbReader.GetInt32(oleDbReader.GetOrdinal("SHARE"));
                                    projectinfo.Sibling = oleDbReader.GetInt32(oleDbReader.GetOrdinal("SIBLING"));
                                    projectinfo.Status = oleDbReader[13].ToString();
                                    projectinfo.Status2 = oleDbReader[14].ToString();
                                    projectinfo.Title = oleDbReader[15].ToString();
                                    projectinfo.TransferDate = oleDbReader[16].ToString();
                                    projectinfo.AutoPolicy = oleDbReader[17].ToString();
                                    projectinfo.BusinessName = oleDbReader[18].ToString();
                                    projectinfo.ManagerName = oleDbReader[19].ToString();
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectProjectInfo prjid = [" + prjid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            
            logger.Debug("============ SelectProjectInfo Ended ============");

            return true;
        }

        //==========================================================
        // Note Info 조회
        //==========================================================
        public Boolean SelectNoteInfo(ref StructNoteInfo noteinfo, String noteid) {
            // Loads a note into the ref struct by NOTE_ID. The column is not unique, so with
            // several matching rows the loop leaves the last row read in the struct. Fields with
            // no column, such as OrgFileName, keep the caller's values.
            logger.Debug("============ SelectNoteInfo(noteinfo, noteid) Started ============");
            logger.Debug("noteid =====> " + noteid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM note_info WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteid);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                while (oleDbReader.Read()) {
                                    // Same ordinals as SelectNoteList: ordinal 0 is the
                                    // autoincrement id and is skipped.
                                    noteinfo.NoteId = oleDbReader[1].ToString();
                                    noteinfo.NoteContent = oleDbReader[2].ToString();
                                    noteinfo.NoteFile = oleDbReader[3].ToString();
                                    noteinfo.NoteType = oleDbReader[4].ToString();
                                    noteinfo.Version = oleDbReader.GetInt32(oleDbReader.GetOrdinal("VERSION"));
                                    noteinfo.NoteTitle = oleDbReader[6].ToString();
                                    noteinfo.Description = oleDbReader[7].ToString();
                                    noteinfo.PrjId = oleDbReader[8].ToString();
                                    noteinfo.UserName = oleDbReader[9].ToString();
                                    noteinfo.ModyName = oleDbReader[10].ToString();
                                    noteinfo.NoteCretDate = oleDbReader[11].ToString();
                                    noteinfo.NoteModyDate = oleDbReader[12].ToString();
                                    noteinfo.Status = oleDbReader[13].ToString();
                                    noteinfo.Status2 = oleDbReader[14].ToString();
                                    noteinfo.PreserveFile = oleDbReader[15].ToString();
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectNoteInfo noteid = [" + noteid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectNoteInfo Ended ============");

            return true;
        }

        //==========================================================
        // File Info 조회
        //==========================================================
        public Boolean SelectFileInfo(ref StructFileInfo fileinfo, String fileid) {
            // Loads one file row into the ref struct by key, so at most one row is read. It
            // returns false when none matches.
            logger.Debug("============ SelectFileInfo(fileinfo, fileid) Started ============");
            logger.Debug("fileid =====> " + fileid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM file_info WHERE FILE_ID = @FILE_ID";
                        cmd.Parameters.AddWithValue("@FILE_ID", fileid);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                while (oleDbReader.Read()) {
                                    fileinfo.FileId = oleDbReader[0].ToString();
                                    fileinfo.PrjId = oleDbReader[1].ToString();
                                    fileinfo.FileRepositoryCode = oleDbReader[2].ToString();
                                    fileinfo.ContentType = oleDbReader[3].ToString();
                                    fileinfo.Name = oleDbReader[4].ToString();
                                    fileinfo.Alias = oleDbReader[5].ToString();
                                    // GetInt32 matches the 32-bit LONG column. A null size throws,
                                    // and the method returns false.
                                    fileinfo.FileSize = oleDbReader.GetInt32(oleDbReader.GetOrdinal("FILE_SIZE"));
                                    fileinfo.Path = oleDbReader[7].ToString();
                                    fileinfo.RegDate = oleDbReader[8].ToString();
                                    fileinfo.Md5 = oleDbReader[9].ToString();
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectFileInfo fileid = [" + fileid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }

            logger.Debug("============ SelectFileInfo Ended ============");

            return true;
        }
        
        //==========================================================
        // Sign Info 조회
        //==========================================================
        public Boolean SelectSignInfo(ref StructSignInfo signinfo, String noteid) {
            // Loads the sign row of one note into the ref struct. NOTE_ID is the sign_info key, so
            // at most one row is read; with no row it returns false and the struct is unchanged.
            logger.Debug("============ SelectSignInfo(singninfo, noteid) Started ============");
            logger.Debug("noteid =====> " + noteid);

            try {
                using (OleDbConnection conn = new OleDbConnection(constr)) {
                    conn.Open();

                    using (OleDbCommand cmd = new OleDbCommand()) {
                        cmd.Connection = conn;

                        cmd.CommandText = "SELECT * FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                        cmd.Parameters.AddWithValue("@NOTE_ID", noteid);

                        using (OleDbDataReader oleDbReader = cmd.ExecuteReader()) {
                            cmd.Parameters.Clear();

                            if (oleDbReader.HasRows) {
                                while (oleDbReader.Read()) {
                                    // sign_info has no id column, so the six fields come from
                                    // ordinals 0 to 5 in creation order.
                                    signinfo.NoteId = oleDbReader[0].ToString();
                                    signinfo.ReqDate = oleDbReader[1].ToString();
                                    signinfo.SignDate = oleDbReader[2].ToString();
                                    signinfo.SignerName = oleDbReader[3].ToString();
                                    signinfo.InspectDate = oleDbReader[4].ToString();
                                    signinfo.InspectorName = oleDbReader[5].ToString();
                                }
                            }
                            else {
                                logger.Debug("dbDataReader.HasRows =====> " + oleDbReader.HasRows);
                                oleDbReader.Close();
                                return false;
                            }
                            oleDbReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("[Error] SelectSignInfo noteid = [" + noteid + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                return false;
            }
            
            logger.Debug("============ SelectSignInfo Ended ============");

            return true;
        }
        
        //==========================================================
        // Data 복구
        //==========================================================
        public Boolean DataRecovery(string strFilePath) {

            // Copies project_info, note_info, file_info and sign_info from the open backup into
            // the main database, in that order; user_info and inspector_info are not copied. Rows
            // are appended to whatever the main tables hold. A key already present there throws,
            // which stops the copy with the earlier rows still inserted, since no transaction
            // wraps the work.
            logger.Debug("============ DataRecovery(filepath) Started ============");
            logger.Debug("filepath =====> " + strDataPath);

            // Stays false unless all four table copies finish. The finally block runs either way.
            bool bResult = false;

            try {
                // Uses the command left in the field by ConnectionBkDB. If that call was never
                // made, dbBkCommand is null, and the NullReferenceException lands in the catch,
                // which shows the message and returns false.
                dbBkCommand.CommandText = "SELECT * FROM project_info";

                // The reader is stored in the field so that CloseBkDB and the finally block can
                // close it if the copy stops partway.
                dbBkDataReader = dbBkCommand.ExecuteReader();

                // A backup table with no rows skips the insert block entirely, so no main
                // connection is opened for it.
                if (dbBkDataReader.HasRows) {
                    using (OleDbConnection conn = new OleDbConnection(constr)) {
                        conn.Open();

                        using (OleDbCommand cmd = new OleDbCommand()) {
                            cmd.Connection = conn;

                            //Insert 부분 
                            cmd.CommandText = "INSERT into project_info (" +
                                                                        "PRJ_ID, " +
                                                                        "PRJ_CODE, " +
                                                                        "DESCRIPTION, " +
                                                                        "MAJOR_DEPT, " +
                                                                        "MANAGE_DEPT, " +
                                                                        "ORDER_DEPT, " +
                                                                        "PARTNER_1, " +
                                                                        "PARTNER_2, " +
                                                                        "PRJ_END_DATE, " +
                                                                        "PRJ_STRT_DATE, " +
                                                                        "SECURITY, " +
                                                                        "SHARE, " +
                                                                        "SIBLING, " +
                                                                        "STATUS, " +
                                                                        "STATUS2, " +
                                                                        "TITLE, " +
                                                                        "TRANSFER_DATE, " +
                                                                        "AUTO_POLICY, " +
                                                                        "BUSINESS_NAME, " +
                                                                        "MANAGER_NAME" +
                                                                        ") " +
                                            "values (@PRJ_ID, " +
                                                    "@PRJ_CODE, " +
                                                    "@DESCRIPTION, " +
                                                    "@MAJOR_DEPT, " +
                                                    "@MANAGE_DEPT, " +
                                                    "@ORDER_DEPT, " +
                                                    "@PARTNER_1, " +
                                                    "@PARTNER_2, " +
                                                    "@PRJ_END_DATE, " +
                                                    "@PRJ_STRT_DATE, " +
                                                    "@SECURITY, " +
                                                    "@SHARE, " +
                                                    "@SIBLING, " +
                                                    "@STATUS, " +
                                                    "@STATUS2, " +
                                                    "@TITLE, " +
                                                    "@TRANSFER_DATE, " +
                                                    "@AUTO_POLICY, " +
                                                    "@BUSINESS_NAME, " +
                                                    "@MANAGER_NAME" +
                                                    ")";

                            // One INSERT per backup row, each a separate statement committed on
                            // its own.
                            while (dbBkDataReader.Read()) {
                                // Text columns are copied as strings through ToString, so a null
                                // in the backup becomes an empty string in the main table.
                                cmd.Parameters.AddWithValue("@PRJ_ID", dbBkDataReader[0].ToString());
                                cmd.Parameters.AddWithValue("@PRJ_CODE", dbBkDataReader[1].ToString());
                                cmd.Parameters.AddWithValue("@DESCRIPTION", dbBkDataReader[2].ToString());
                                cmd.Parameters.AddWithValue("@MAJOR_DEPT", dbBkDataReader[3].ToString());
                                cmd.Parameters.AddWithValue("@MANAGE_DEPT", dbBkDataReader[4].ToString());
                                cmd.Parameters.AddWithValue("@ORDER_DEPT", dbBkDataReader[5].ToString());
                                cmd.Parameters.AddWithValue("@PARTNER_1", dbBkDataReader[6].ToString());
                                cmd.Parameters.AddWithValue("@PARTNER_2", dbBkDataReader[7].ToString());
                                cmd.Parameters.AddWithValue("@PRJ_END_DATE", dbBkDataReader[8].ToString());
                                cmd.Parameters.AddWithValue("@PRJ_STRT_DATE", dbBkDataReader[9].ToString());
                                cmd.Parameters.AddWithValue("@SECURITY", dbBkDataReader[10].ToString());
                                // SHARE and SIBLING are read by name as integers; a null there
                                // throws and ends the recovery.
                                cmd.Parameters.AddWithValue("@SHARE", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("SHARE")));
                                cmd.Parameters.AddWithValue("@SIBLING", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("SIBLING")));
                                cmd.Parameters.AddWithValue("@STATUS", dbBkDataReader[13].ToString());
                                cmd.Parameters.AddWithValue("@STATUS2", dbBkDataReader[14].ToString());
                                cmd.Parameters.AddWithValue("@TITLE", dbBkDataReader[15].ToString());
                                cmd.Parameters.AddWithValue("@TRANSFER_DATE", dbBkDataReader[16].ToString());
                                cmd.Parameters.AddWithValue("@AUTO_POLICY", dbBkDataReader[17].ToString());
                                cmd.Parameters.AddWithValue("@BUSINESS_NAME", dbBkDataReader[18].ToString());
                                cmd.Parameters.AddWithValue("@MANAGER_NAME", dbBkDataReader[19].ToString());

                                cmd.ExecuteNonQuery();
                                // Clearing after each row keeps exactly twenty parameters on the
                                // command. Without it, the second row would add twenty more, and
                                // positional binding would insert the first row's values again.
                                cmd.Parameters.Clear();
                            }
                        }
                        // Closes the project reader once its rows are copied. The second close
                        // after the if block then has no effect, but it still covers the case of
                        // an empty table.
                        dbBkDataReader.Close();
                    }
                }
                
                dbBkDataReader.Close();
                // The same backup command is reused for the next table, which is only possible
                // because the previous reader was closed just before.
                dbBkCommand.CommandText = "SELECT * FROM note_info";

                dbBkDataReader = dbBkCommand.ExecuteReader();

                if (dbBkDataReader.HasRows) {
                    using (OleDbConnection conn = new OleDbConnection(constr)) {
                        conn.Open();

                        using (OleDbCommand cmd = new OleDbCommand()) {
                            cmd.Connection = conn;

                            //Insert 부분 
                            cmd.CommandText = "INSERT into note_info (" +
                                                                        "NOTE_ID, " +
                                                                        "NOTE_FILE, " +
                                                                        "NOTE_TYPE, " +
                                                                        "VERSION, " +
                                                                        "NOTE_TITLE, " +
                                                                        "DESCRIPTION, " +
                                                                        "PRJ_ID, " +
                                                                        "USER_NAME, " +
                                                                        "MODY_NAME, " +
                                                                        "NOTE_CRET_DATE, " +
                                                                        "NOTE_MODY_DATE, " +
                                                                        "STATUS, " +
                                                                        "STATUS2, " +
                                                                        "PRESERVE_FILE) " +
                                                "values (@NOTE_ID, " +
                                                        "@NOTE_FILE, " +
                                                        "@NOTE_TYPE, " +
                                                        "@VERSION, " +
                                                        "@NOTE_TITLE, " +
                                                        "@DESCRIPTION, " +
                                                        "@PRJ_ID, " +
                                                        "@USER_NAME, " +
                                                        "@MODY_NAME, " +
                                                        "@NOTE_CRET_DATE, " +
                                                        "@NOTE_MODY_DATE, " +
                                                        "@STATUS, " +
                                                        "@STATUS2, " +
                                                        "@PRESERVE_FILE" +
                                                        ")";

                            while (dbBkDataReader.Read()) {
                                // Column 0, the backup's autoincrement id, is not copied, so the
                                // main database assigns new ids. NOTE_CONTENT at ordinal 2 is not
                                // copied either and stays null.
                                cmd.Parameters.AddWithValue("@NOTE_ID", dbBkDataReader[1].ToString());
                                cmd.Parameters.AddWithValue("@NOTE_FILE", dbBkDataReader[3].ToString());
                                cmd.Parameters.AddWithValue("@NOTE_TYPE", dbBkDataReader[4].ToString());
                                // VERSION is copied as an integer read by name; a null value
                                // throws and ends the recovery.
                                cmd.Parameters.AddWithValue("@VERSION", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("VERSION")));
                                cmd.Parameters.AddWithValue("@NOTE_TITLE", dbBkDataReader[6].ToString());
                                cmd.Parameters.AddWithValue("@DESCRIPTION", dbBkDataReader[7].ToString());
                                cmd.Parameters.AddWithValue("@PRJ_ID", dbBkDataReader[8].ToString());
                                cmd.Parameters.AddWithValue("@USER_NAME", dbBkDataReader[9].ToString());
                                cmd.Parameters.AddWithValue("@MODY_NAME", dbBkDataReader[10].ToString());
                                cmd.Parameters.AddWithValue("@NOTE_CRET_DATE", dbBkDataReader[11].ToString());
                                cmd.Parameters.AddWithValue("@NOTE_MODY_DATE", dbBkDataReader[12].ToString());
                                cmd.Parameters.AddWithValue("@STATUS", dbBkDataReader[13].ToString());
                                cmd.Parameters.AddWithValue("@STATUS2", dbBkDataReader[14].ToString());
                                cmd.Parameters.AddWithValue("@PRESERVE_FILE", dbBkDataReader[15].ToString());

                                cmd.ExecuteNonQuery();
                                // Keeps the fourteen note parameters from accumulating across
                                // rows, for the same positional-binding reason as the project
                                // loop.
                                cmd.Parameters.Clear();
                            }
                        }
                        dbBkDataReader.Close();
                    }
                }

                dbBkDataReader.Close();
                // file_info is copied third, after projects and notes, with the same
                // close-then-reuse pattern on the backup command.
                dbBkCommand.CommandText = "SELECT * FROM file_info";

                dbBkDataReader = dbBkCommand.ExecuteReader();

                if (dbBkDataReader.HasRows) {
                    using (OleDbConnection conn = new OleDbConnection(constr)) {
                        conn.Open();

                        using (OleDbCommand cmd = new OleDbCommand()) {
                            cmd.Connection = conn;

                            //Insert 부분 
                            cmd.CommandText = "INSERT into file_info (FILE_ID, PRJ_ID, FILE_REPOSITORY_CODE, CONTENT_TYPE, NAME, ALIAS, FILE_SIZE, PATH, REG_DATE, MD5) " +
                                                "values (@FILE_ID, @PRJ_ID, @FILE_REPOSITORY_CODE, @CONTENT_TYPE, @NAME, @ALIAS, @FILE_SIZE, @PATH, @REG_DATE, @MD5)";

                            while (dbBkDataReader.Read()) {
                                cmd.Parameters.AddWithValue("@FILE_ID", dbBkDataReader[0].ToString());
                                cmd.Parameters.AddWithValue("@PRJ_ID", dbBkDataReader[1].ToString());
                                cmd.Parameters.AddWithValue("@FILE_REPOSITORY_CODE", dbBkDataReader[2].ToString());
                                cmd.Parameters.AddWithValue("@CONTENT_TYPE", dbBkDataReader[3].ToString());
                                cmd.Parameters.AddWithValue("@NAME", dbBkDataReader[4].ToString());
                                cmd.Parameters.AddWithValue("@ALIAS", dbBkDataReader[5].ToString());
                                // FILE_SIZE is read as a 32-bit integer by name. REG_DATE is
                                // copied from the backup, whereas InsertFileInfo stamps the
                                // current time.
                                cmd.Parameters.AddWithValue("@FILE_SIZE", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("FILE_SIZE")));
                                cmd.Parameters.AddWithValue("@PATH", dbBkDataReader[7].ToString());
                                cmd.Parameters.AddWithValue("@REG_DATE", dbBkDataReader[8].ToString());
                                cmd.Parameters.AddWithValue("@MD5", dbBkDataReader[9].ToString());

                                cmd.ExecuteNonQuery();
                                // Clears the ten file parameters after each row so the next row
                                // binds its own values.
                                cmd.Parameters.Clear();
                            }
                        }
                        dbBkDataReader.Close();
                    }
                }

                dbBkDataReader.Close();
                // sign_info is copied last. Its NOTE_ID key means a note whose sign row already
                // exists in the main table stops the recovery here.
                dbBkCommand.CommandText = "SELECT * FROM sign_info";

                dbBkDataReader = dbBkCommand.ExecuteReader();

                if (dbBkDataReader.HasRows) {
                    using (OleDbConnection conn = new OleDbConnection(constr)) {
                        conn.Open();

                        using (OleDbCommand cmd = new OleDbCommand()) {
                            cmd.Connection = conn;

                            //Insert 부분 
                            cmd.CommandText = "INSERT into sign_info (NOTE_ID, REQ_DATE, SIGN_DATE, SIGNER_NAME, INSPECT_DATE, INSPECTOR_NAME) " +
                                                "values (@NOTE_ID, @REQ_DATE, @SIGN_DATE, @SIGNER_NAME, @INSPECT_DATE, @INSPECTOR_NAME)";

                            while (dbBkDataReader.Read()) {
                                // Six text values per row in placeholder order. Rows whose note id
                                // matches no note in note_info are still copied, since there is no
                                // foreign key.
                                cmd.Parameters.AddWithValue("@NOTE_ID", dbBkDataReader[0].ToString());
                                cmd.Parameters.AddWithValue("@REQ_DATE", dbBkDataReader[1].ToString());
                                cmd.Parameters.AddWithValue("@SIGN_DATE", dbBkDataReader[2].ToString());
                                cmd.Parameters.AddWithValue("@SIGNER_NAME", dbBkDataReader[3].ToString());
                                cmd.Parameters.AddWithValue("@INSPECT_DATE", dbBkDataReader[4].ToString());
                                cmd.Parameters.AddWithValue("@INSPECTOR_NAME", dbBkDataReader[5].ToString());

                                cmd.ExecuteNonQuery();
                                // Clears the six sign parameters after each insert so the next row
                                // starts from an empty collection.
                                cmd.Parameters.Clear();
                            }
                        }
                    }
                }

                // Reached only after all four copies, including any tables skipped for having no
                // rows.
                bResult = true;
            }
            catch (Exception ex) {
                // Shows a WPF message box with the exception text before logging. Recovery then
                // reports false, and the rows inserted before the failure remain in the main
                // database.
                MessageBox.Show("DB 데이터 복구가 실패하였습니다. 관리자에게 문의 바랍니다. - [" + ex.Message + "]");
                logger.Error("[Error] DataRecovery filepath = [" + strDataPath + "]", ex);
                logger.Error("[Error] Msg => " + ex.Message);
                logger.Error("[Error] Msg => " + ex.StackTrace);
                bResult = false;
            }
            finally {
                // The finally block closes the shared reader and then the backup connection on
                // both outcomes. Another DataRecovery therefore needs a new ConnectionBkDB first.
                if (dbBkDataReader != null) {
                    dbBkDataReader.Close();
                }
                CloseBkDB();
            }

            logger.Debug("============ DataRecovery Ended ============");

            return bResult;
        }
    }
}
