/*
 * Stores the program's users, inspectors, projects, notes, attached files and sign records in one
 * local database file, with one method per query. InitDB must run first: it creates the file
 * through ADOX when it is missing, sets the constr connection string that every other method
 * reads, and creates the six tables when none exist. Each query method opens its own connection on
 * constr, runs one parameterized statement, disposes it, and logs failures instead of throwing
 * them. The backup path keeps its state in the dbBk fields: ConnectionBkDB opens a copy,
 * DataRecovery copies four tables from it, and CloseBkDB releases it.
 */
using iNotePC_v3.data;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace iNotePC_v3.util
{
    /// <summary>
    /// Keeps no open connection to the main database between calls. Every method below builds a
    /// fresh OleDbConnection from constr inside a using block, so each call is independent and a
    /// failure in one leaves nothing behind for the next. Only the backup fields keep a connection,
    /// command and reader open across calls, from ConnectionBkDB until CloseBkDB.
    /// </summary>
    class DataBaseClass
    {
        /// <summary>
        /// One log4net logger shared by all instances. It is named after this class through the
        /// reflected declaring type of the current method.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set once in the constructor to the data folder plus DB_FILENAME. InitDB checks, creates
        /// and connects to this path.
        /// </summary>
        private string strFileName;     /* DB-File Full Path */
        /// <summary>
        /// Goes into every connection string this class builds: the main file, the backup copy and
        /// the ADOX create call. A file made by CreateDataFile therefore carries the same password
        /// that the later connections present.
        /// </summary>
        private string strPassword;        /* DB Password */

        /// <summary>
        /// Connection string for the main database. It stays null until ConnectionDB runs, and
        /// every insert, update, delete and select method depends on it, so InitDB or ConnectionDB
        /// has to be called before any of them.
        /// </summary>
        private string constr;


        /// <summary>
        /// Backup connection state shared by ConnectionBkDB, DataRecovery and CloseBkDB.
        /// ConnectionBkDB opens the connection and attaches the command, DataRecovery reuses the
        /// command for one reader per table, and CloseBkDB disposes all three. The fields are not
        /// reset to null afterwards.
        /// </summary>
        private OleDbConnection dbBkConnection;
        private OleDbCommand dbBkCommand;
        private OleDbDataReader dbBkDataReader;
        /// <summary>
        /// Connection string for the backup copy, rebuilt on each ConnectionBkDB call from the
        /// folder passed in.
        /// </summary>
        private string constrBk;

        /// <summary>
        /// Starts with a backslash so it can be appended straight to a folder path. A data folder P
        /// gives P\NoteData.accdb, and a backup folder B gives B\DB\NoteData.accdb in
        /// ConnectionBkDB.
        /// </summary>
        private const string DB_FILENAME = "\\NoteData.accdb";

        /// <summary>
        /// Only fixes the file path and touches neither the file nor the database, so constructing
        /// an instance does not depend on the file existing. InitDB does that work later.
        /// </summary>
        public DataBaseClass()
        {
            // CommonPathDefine.strDataPath is read once here, so a later change to it does not
            // move an existing instance to another file.
            strFileName = CommonPathDefine.strDataPath + DB_FILENAME;
            strPassword = string.Empty;

            logger.Debug("DB_PATH = " + strFileName);

        }

        #region Private Functions
        /**
         * DB Open 시 Data File이 존재하는지 확인 
         * mdf 파일이 숨김으로 설정되지 않았다면, 사용자가 DB Open 중에 수정 할 수 있어서 DB Open 전 파일 Attribu Hidden 으로 변경
         */
        private bool ExistDataFile(string fileName)
        {
            // Returns whether the file exists. On the existing branch it also ORs Hidden into the
            // present attributes, so flags such as ReadOnly or Archive are kept. A missing file is
            // only logged, and InitDB reacts by calling CreateDataFile.
            FileInfo fileinfo = new FileInfo(fileName);

            if (!fileinfo.Exists)
            {
                logger.Debug("데이터 파일[" + fileName + "] 없음");
                return false;
            }
            else
            {
                /* Hidden 변경 */
                fileinfo.Attributes = fileinfo.Attributes | FileAttributes.Hidden;
            }

            return true;
        }

        /// <summary>
        /// Brings the main database into a usable state in three ordered steps and stops with false
        /// at the first failure: make sure the file exists, set constr, then create the tables if
        /// the database is empty. The order matters because the table step opens connections with
        /// constr, which ConnectionDB sets only after the file step. A true result means either
        /// that every table call succeeded or that at least one table already existed.
        /// </summary>
        public bool InitDB()
        {
            // DB File Exist Check 
            if (!(ExistDataFile(strFileName)))
            {
                // DB File Create
                if (!CreateDataFile(strFileName))
                {
                    logger.Debug("데이터 파일[" + strFileName + "] 생성 실패");
                    return false;
                }
            }

            // DB Connection
            if (!ConnectionDB())
            {
                logger.Debug("DB 접속 실패");
                return false;
            }

            // DB Table Create
            if (GetTableCount() <= 0)
            {
                // Tables are created in this order: users, inspectors, projects, notes, files,
                // signs. A failure stops the chain and leaves the tables made so far in place. The
                // next InitDB then sees a count above zero and skips this whole block, whichever
                // tables exist.
                if (!CreateUserTable()) { return false; }
                if (!CreateInspectorTable()) { return false; }
                if (!CreateProjectTable()) { return false; }
                if (!CreateNoteTable()) { return false; }
                if (!CreateFileTable()) { return false; }
                if (!CreateSignTable()) { return false; }
            }

            // Reached when the file exists (found or just created), constr is set, and the tables
            // either already existed or were all created.
            return true;
        }

        /// <summary>
        /// Sets constr for the main file from strFileName and strPassword. It opens nothing, so a
        /// wrong path or password only shows up when the first query method opens its connection
        /// and logs the error.
        /// </summary>
        public bool ConnectionDB()
        {
            constr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFileName + ";Mode=ReadWrite;Jet OLEDB:DataBase Password=" + strPassword;

            return true;
        }

        public void CloseDB()
        {
        }

        /// <summary>
        /// strPath is the folder that holds a DB subfolder, as in a backup archive. For a folder B, the
        /// file opened is B\DB\NoteData.accdb. The local strFileName shadows the field, so the main database
        /// path is not changed. On any failure the objects made so far are closed and false is
        /// returned.
        /// </summary>
        public bool ConnectionBkDB(string strPath)
        {
            logger.Debug("Path =====> " + strPath);
            string strFileName = strPath + "\\DB" + DB_FILENAME;
            try
            {
                constrBk = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFileName + ";Mode=ReadWrite;Jet OLEDB:DataBase Password=" + strPassword;

                // Unlike the main database, the backup connection is opened here and stays open
                // until CloseBkDB, because DataRecovery runs its readers on it. Open throws when
                // the file is missing or cannot be read, and the catch turns that into false.
                dbBkConnection = new OleDbConnection(constrBk);
                dbBkConnection.Open();
                dbBkCommand = new OleDbCommand();
                dbBkCommand.Connection = dbBkConnection;
            }
            catch (Exception e)
            {
                logger.Error("[Error] ConnectionBkDB path = [" + strPath + "]", e);
                // CloseBkDB checks each backup field for null, so a partly built state, such as a
                // connection with no command yet, can be closed here.
                CloseBkDB();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the command, then the reader, then the connection, checking each for null. It
        /// runs after a failed ConnectionBkDB and from DataRecovery's finally block. The fields
        /// keep their objects afterwards, so ConnectionBkDB must run again before another
        /// DataRecovery can query the backup.
        /// </summary>
        public void CloseBkDB()
        {
            logger.Debug("============ Close BackupDB Started ============");

            if (dbBkCommand != null)
            {
                dbBkCommand.Dispose();
            }

            if (dbBkDataReader != null)
            {
                dbBkDataReader.Close();
            }

            if (dbBkConnection != null)
            {
                dbBkConnection.Close();
            }

            logger.Debug("============ Close BackupDB Ended ============");
        }

        #endregion



        #region Create Functions
        /// <summary>
        /// Creates an empty database file at fileName by calling the ADOX catalog's Create method
        /// through COM late binding, so no interop assembly is needed at build time. It returns
        /// false only when that call throws. If the ProgID is not registered, nothing is created
        /// and the method still returns true; InitDB then fails later, when GetTableCount cannot
        /// open the file and returns 0 and CreateUserTable cannot connect.
        /// </summary>
        private bool CreateDataFile(string fileName)
        {
            logger.Debug("============ CreateDataFile Started ============");
            logger.Debug("fileName =====> " + fileName);
            try
            {
                string strConnString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Jet OLEDB:Database Password=" + strPassword;

                Type type;

                // Type.GetTypeFromProgID returns null when no class is registered under the
                // ProgID, which skips creation without throwing.
                if ((type = Type.GetTypeFromProgID("ADOX.Catalog")) != null)
                {
                    object Catalog = Activator.CreateInstance(type);
                    // InvokeMember calls the catalog's Create method by name with a Jet 4.0
                    // connection string that names the new file and its password. An error raised
                    // by Create surfaces here as an exception and goes to the catch.
                    Catalog.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, Catalog, new object[] { "Provider=Microsoft.Jet.OLEDB.4.0" + ";Data Source=" + fileName + ";Jet OLEDB:Database Password=" + strPassword + ";" });

                    // FinalReleaseComObject drops the runtime callable wrapper at once rather than
                    // at some later garbage collection. This lets the catalog let go of the new
                    // file before the connections that follow try to open it.
                    Marshal.FinalReleaseComObject(Catalog); // Closes the db
                    Catalog = null;
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] CreateDataFile fileName = [" + fileName + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }

            logger.Debug("============ CreateDataFile Ended ============");
            return true;
        }

        /// <summary>
        /// Counts user tables by asking the provider's schema for rows of type TABLE, which leaves
        /// out system tables and views. Any failure, such as a file that cannot be opened, is
        /// logged and reported as 0, so InitDB cannot tell an empty database from an unreachable
        /// one and goes on to try table creation.
        /// </summary>
        private int GetTableCount()
        {
            DataTable dt = null;
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    // An array of values to lookup a table: "Catalog", "Schema", "Table", "Table type"
                    String[] restrictions = new String[] { null, null, null, "TABLE" };

                    // The four restriction slots are catalog, schema, table name and table type.
                    // Only the type is fixed, so each user table comes back as one row.
                    dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions);
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            // dt stays null when Open or the schema call throws, which gives 0.
            return (dt != null) ? dt.Rows.Count : 0;
        }

        /// <summary>
        /// Creates user_info with an AUTOINCREMENT id as column 0, ahead of the stored fields. The
        /// select methods read user rows by position, so columns 1 to 4 must be USER_ID, USER_NAME,
        /// SIGN_PASSWORD and SIGN_FID. Adding or reordering columns here shifts those indexes.
        /// </summary>
        private bool CreateUserTable()
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // USER_ID has no unique constraint, so InsertUserInfo can add the same
                        // user twice. SelectUserInfo then reads only the first match by name.
                        dbCommand.CommandText = "CREATE TABLE user_info (id AUTOINCREMENT PRIMARY KEY NOT NULL, USER_ID varchar(255) NOT NULL, USER_NAME varchar(255) NOT NULL, SIGN_PASSWORD varchar(255), SIGN_FID varchar(255))";
                        dbCommand.ExecuteNonQuery();
                    }

                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates project_info with PRJ_ID as its text primary key, so a second insert of the same
        /// project id fails. SelectProjectList, SelectProjectInfo and DataRecovery read this table
        /// by position: 0 PRJ_ID through 10 SECURITY, then 11 SHARE and 12 SIBLING as integers,
        /// then 13 STATUS to 19 MANAGER_NAME.
        /// </summary>
        private bool CreateProjectTable()
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // Dates are kept as varchar text, not as date columns, so any sorting or
                        // comparison on them is by string.
                        dbCommand.CommandText = "CREATE TABLE project_info (PRJ_ID varchar(255) PRIMARY KEY NOT NULL, PRJ_CODE varchar(255), DESCRIPTION varchar(255), MAJOR_DEPT varchar(255), MANAGE_DEPT varchar(255), ORDER_DEPT varchar(255), PARTNER_1 varchar(255), PARTNER_2 varchar(255), PRJ_END_DATE varchar(255), PRJ_STRT_DATE varchar(255), SECURITY varchar(255), SHARE INT, SIBLING INT, STATUS varchar(255), STATUS2 varchar(255), TITLE varchar(255), TRANSFER_DATE varchar(255), AUTO_POLICY varchar(255), BUSINESS_NAME varchar(255), MANAGER_NAME varchar(255))";
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates note_info. Column 0 is an AUTOINCREMENT id that no method writes. The positions
        /// after it are 1 NOTE_ID, 2 NOTE_CONTENT, 3 NOTE_FILE, 4 NOTE_TYPE, 5 VERSION, 6
        /// NOTE_TITLE, 7 DESCRIPTION, 8 PRJ_ID, 9 USER_NAME, 10 MODY_NAME, 11 and 12 the creation
        /// and change dates, 13 STATUS, 14 STATUS2 and 15 PRESERVE_FILE. The readers below depend
        /// on exactly this order.
        /// </summary>
        private bool CreateNoteTable()
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // NOTE_ID is not a key, so the database does not stop two rows from having
                        // the same note id. Every update and delete by NOTE_ID then touches all
                        // such rows.
                        dbCommand.CommandText = "CREATE TABLE note_info (id AUTOINCREMENT PRIMARY KEY NOT NULL, NOTE_ID varchar(255) NOT NULL, NOTE_CONTENT varchar(255), NOTE_FILE varchar(255), NOTE_TYPE varchar(255), VERSION INT, NOTE_TITLE varchar(255), DESCRIPTION varchar(255), PRJ_ID varchar(255) NOT NULL, USER_NAME varchar(255) NOT NULL, MODY_NAME varchar(255), NOTE_CRET_DATE varchar(255), NOTE_MODY_DATE varchar(255), STATUS varchar(255), STATUS2 varchar(255), PRESERVE_FILE varchar(255))";
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates file_info keyed by FILE_ID. FILE_SIZE is LONG, a 32-bit integer in Access SQL,
        /// which is why the readers use GetInt32 on it. PATH and REG_DATE follow at positions 7 and
        /// 8, and MD5 at 9.
        /// </summary>
        private bool CreateFileTable()
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "CREATE TABLE file_info (FILE_ID varchar(255) PRIMARY KEY NOT NULL, PRJ_ID varchar(255), FILE_REPOSITORY_CODE varchar(255), CONTENT_TYPE varchar(255), NAME varchar(255), ALIAS varchar(255), FILE_SIZE LONG, PATH varchar(255),REG_DATE varchar(255), MD5 varchar(255))";
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error in CreateFileTable ", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates sign_info with NOTE_ID as primary key, so a note has at most one sign row. The
        /// request, sign and inspection fields are filled in by the update methods further down.
        /// </summary>
        private bool CreateSignTable()
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "CREATE TABLE sign_info (NOTE_ID varchar(255) PRIMARY KEY NOT NULL, REQ_DATE varchar(255), SIGN_DATE varchar(255), SIGNER_NAME varchar(255), INSPECT_DATE varchar(255), INSPECTOR_NAME varchar(255))";
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error in CreateSignTable", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates inspector_info keyed by INSPECTOR_ID. Unlike user_info, this table has no
        /// autoincrement column, so the readers find the id at position 0.
        /// </summary>
        private bool CreateInspectorTable()
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "CREATE TABLE inspector_info (INSPECTOR_ID varchar(255) PRIMARY KEY NOT NULL, INSPECTOR_NAME varchar(255), INSPECTOR_PASSWORD varchar(255), FILE_ID varchar(255))";
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error in CreateInspectorTable", e);
                return false;
            }
            return true;
        }

        #endregion

        #region Insert Functions
        /// <summary>
        /// Adds one user row; the id column is numbered by AUTOINCREMENT. Errors are only logged
        /// and the method returns nothing, so a caller cannot tell whether the row was written.
        /// </summary>
        public void InsertUserInfo(UserInfoClass userInfo)
        {
            logger.Debug("user = " + userInfo.Id + "/" + userInfo.Name);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // OleDb fills the placeholders by position, not by name. The AddWithValue
                        // calls must therefore follow the order of the values list.
                        dbCommand.CommandText = "INSERT into user_info (USER_ID, USER_NAME, SIGN_PASSWORD, SIGN_FID) values (@USER_ID, @USER_NAME, @SIGN_PASSWORD, @SIGN_FID)";
                        dbCommand.Parameters.AddWithValue("USER_ID", userInfo.Id);
                        dbCommand.Parameters.AddWithValue("USER_NAME", userInfo.Name);
                        dbCommand.Parameters.AddWithValue("SIGN_PASSWORD", userInfo.SignPassword);
                        dbCommand.Parameters.AddWithValue("SIGN_FID", userInfo.SignFid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error in InsertUserInfo", e);
            }
        }

        /// <summary>
        /// Adds one inspector row. INSPECTOR_ID is the primary key, so inserting an existing id
        /// throws inside the method and is only logged.
        /// </summary>
        public void InsertInspectorInfo(InspectorInfoClass inspectinfo)
        {
            logger.Debug("inspectinfo id =====> " + inspectinfo.Id);

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // The four added values are bound in the order they are added, filling
                        // INSPECTOR_ID, INSPECTOR_NAME, INSPECTOR_PASSWORD and FILE_ID in turn.
                        dbCommand.CommandText = "INSERT into inspector_info (INSPECTOR_ID, INSPECTOR_NAME, INSPECTOR_PASSWORD, FILE_ID) values (@INSPECTOR_ID, @INSPECTOR_NAME, @INSPECTOR_PASSWORD, @FILE_ID)";
                        dbCommand.Parameters.AddWithValue("INSPECTOR_ID", inspectinfo.Id);
                        dbCommand.Parameters.AddWithValue("INSPECTOR_NAME", inspectinfo.Name);
                        dbCommand.Parameters.AddWithValue("INSPECTOR_PASSWORD", inspectinfo.Password);
                        dbCommand.Parameters.AddWithValue("FIEL_ID", inspectinfo.FileId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error in InsertInspectorInfo", e);
            }
        }

        /// <summary>
        /// Inserts all twenty project columns and returns false when the insert throws, for example
        /// when PRJ_ID already exists as the primary key. Unlike UpdateProjectInfo, this also
        /// writes SECURITY, SHARE, SIBLING, STATUS2, TRANSFER_DATE, AUTO_POLICY and MANAGER_NAME.
        /// </summary>
        public bool InsertProjectInfo(ProjectInfoClass projectInfo)
        {
            logger.Debug("prjid =====> " + projectInfo.PrjId + "/" + projectInfo.PrjCode);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "INSERT into project_info (PRJ_ID, PRJ_CODE, DESCRIPTION, MAJOR_DEPT, MANAGE_DEPT, ORDER_DEPT, " +
                            "PARTNER_1, PARTNER_2, PRJ_END_DATE, PRJ_STRT_DATE, SECURITY, SHARE, SIBLING, STATUS, STATUS2, " +
                            "TITLE, TRANSFER_DATE, AUTO_POLICY, BUSINESS_NAME, MANAGER_NAME) " +
                            "values (@PRJ_ID, @PRJ_CODE, @DESCRIPTION, @MAJOR_DEPT, @MANAGE_DEPT, @ORDER_DEPT, @PARTNER_1," +
                            " @PARTNER_2, @PRJ_END_DATE, @PRJ_STRT_DATE, @SECURITY, @SHARE, @SIBLING, @STATUS, @STATUS2, " +
                            "@TITLE, @TRANSFER_DATE, @AUTO_POLICY, @BUSINESS_NAME, @MANAGER_NAME)";
                        // The parameter order follows the column list exactly, because OleDb fills
                        // placeholders by position.
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", projectInfo.PrjId);
                        dbCommand.Parameters.AddWithValue("@PRJ_CODE", projectInfo.PrjCode);
                        dbCommand.Parameters.AddWithValue("@DESCRIPTION", projectInfo.Description);
                        dbCommand.Parameters.AddWithValue("@MAJOR_DEPT", projectInfo.MajorDept);
                        dbCommand.Parameters.AddWithValue("@MANAGE_DEPT", projectInfo.ManageDept);
                        dbCommand.Parameters.AddWithValue("@ORDER_DEPT", projectInfo.OrderDept);
                        dbCommand.Parameters.AddWithValue("@PARTNER_1", projectInfo.Partner1);
                        dbCommand.Parameters.AddWithValue("@PARTNER_2", projectInfo.Partner2);
                        dbCommand.Parameters.AddWithValue("@PRJ_END_DATE", projectInfo.prjEndDate);
                        dbCommand.Parameters.AddWithValue("@PRJ_STRT_DATE", projectInfo.prjStrtDate);
                        dbCommand.Parameters.AddWithValue("@SECURITY", projectInfo.Security);
                        dbCommand.Parameters.AddWithValue("@SHARE", projectInfo.Share);
                        dbCommand.Parameters.AddWithValue("@SIBLING", projectInfo.Sibling);
                        dbCommand.Parameters.AddWithValue("@STATUS", projectInfo.Status);
                        dbCommand.Parameters.AddWithValue("@STATUS2", projectInfo.Status2);
                        dbCommand.Parameters.AddWithValue("@TITLE", projectInfo.Title);
                        dbCommand.Parameters.AddWithValue("@TRANSFER_DATE", projectInfo.TransferDate);
                        dbCommand.Parameters.AddWithValue("@AUTO_POLICY", projectInfo.AutoPolicy);
                        dbCommand.Parameters.AddWithValue("@BUSINESS_NAME", projectInfo.BusinessName);
                        dbCommand.Parameters.AddWithValue("@MANAGER_NAME", projectInfo.ManagerName);

                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error in InsertProjectInfo", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts a note row and returns false on any error. NOTE_CONTENT is left out of the
        /// column list, so a new row holds null there, and the id column is numbered by the
        /// database.
        /// </summary>
        public bool InsertNoteInfo(NoteInfoClass noteInfo)
        {
            logger.Info("InsertNote :: noteId =====> " + noteInfo.NoteId + ", OrgFileName = " + noteInfo.OrgFileName + ", NoteFile = " + noteInfo.NoteFile + ", PreserveFile = " + noteInfo.PreserveFile);

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "INSERT into note_info (NOTE_ID, NOTE_FILE, NOTE_TYPE, VERSION, NOTE_TITLE, DESCRIPTION, PRJ_ID, USER_NAME, MODY_NAME, NOTE_CRET_DATE, NOTE_MODY_DATE, STATUS, STATUS2, PRESERVE_FILE)" +
                            "values (@NOTE_ID, @NOTE_FILE, @NOTE_TYPE, @VERSION, @NOTE_TITLE, @DESCRIPTION, @PRJ_ID, @USER_NAME, @MODY_NAME, @NOTE_CRET_DATE, @NOTE_MODY_DATE, @STATUS, @STATUS2, @PRESERVE_FILE)";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteInfo.NoteId);
                        dbCommand.Parameters.AddWithValue("@NOTE_FILE", noteInfo.NoteFile);
                        dbCommand.Parameters.AddWithValue("@NOTE_TYPE", noteInfo.NoteType);
                        dbCommand.Parameters.AddWithValue("@VERSION", noteInfo.Version);
                        dbCommand.Parameters.AddWithValue("@NOTE_TITLE", noteInfo.NoteTitle);
                        dbCommand.Parameters.AddWithValue("@DESCRIPTION", noteInfo.Description);
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", noteInfo.PrjId);
                        dbCommand.Parameters.AddWithValue("@USER_NAME", noteInfo.UserName);
                        dbCommand.Parameters.AddWithValue("@MODY_NAME", noteInfo.ModyName);
                        dbCommand.Parameters.AddWithValue("@NOTE_CRET_DATE", noteInfo.NoteCretDate);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", noteInfo.NoteModyDate);
                        dbCommand.Parameters.AddWithValue("@STATUS", noteInfo.Status);
                        dbCommand.Parameters.AddWithValue("@STATUS2", noteInfo.Status2);
                        // A null PreserveFile is stored as an empty string, so the column gets a
                        // value even for notes without that file.
                        dbCommand.Parameters.AddWithValue("@PRESERVE_FILE", (noteInfo.PreserveFile != null) ? noteInfo.PreserveFile : "");
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error while InsertNoteInfo", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a file row and stamps REG_DATE with the current local time, ignoring any RegDate on
        /// fileInfo. Errors, such as a duplicate FILE_ID, are logged and not reported to the
        /// caller. RecoverFileRows calls this method for each row it rebuilds.
        /// </summary>
        public void InsertFileInfo(FileInfoClass fileInfo)
        {
            logger.Debug("fileid =====> " + fileInfo.FileId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "INSERT into file_info (FILE_ID, PRJ_ID, FILE_REPOSITORY_CODE, CONTENT_TYPE, NAME, ALIAS, FILE_SIZE, PATH, REG_DATE, MD5)" +
                            "values (@FILE_ID,@PRJ_ID, @FILE_REPOSITORY_CODE, @CONTENT_TYPE, @NAME, @ALIAS, @FILE_SIZE, @PATH, @REG_DATE, @MD5)";
                        dbCommand.Parameters.AddWithValue("@FILE_ID", fileInfo.FileId);
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", fileInfo.PrjId);
                        dbCommand.Parameters.AddWithValue("@FILE_REPOSITORY_CODE", fileInfo.FileRepositoryCode);
                        dbCommand.Parameters.AddWithValue("@CONTENT_TYPE", fileInfo.ContentType);
                        dbCommand.Parameters.AddWithValue("@NAME", fileInfo.Name);
                        dbCommand.Parameters.AddWithValue("@ALIAS", fileInfo.Alias);
                        dbCommand.Parameters.AddWithValue("@FILE_SIZE", fileInfo.FileSize);
                        dbCommand.Parameters.AddWithValue("@PATH", fileInfo.Path);
                        // The yyyy-MM-dd HH:mm:ss format has the same width for every time. Text
                        // dates in this form therefore sort in time order when compared as
                        // strings.
                        dbCommand.Parameters.AddWithValue("@REG_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@MD5", fileInfo.Md5);

                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] InsertFileInfo fileid = [" + fileInfo.FileId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Adds the sign row for a note. NOTE_ID is the primary key of sign_info, so a second
        /// insert for the same note fails and is only logged, and the first row stays as it was.
        /// </summary>
        public void InsertSignInfo(SignInfoClass signInfo)
        {
            logger.Debug("noteid =====> " + signInfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // The request, sign and inspection fields are written as given.
                        // UpdateTimestampRequestSignInfo, UpdateSignInfo and UpdateInspectInfo
                        // later overwrite them with the current time and names.
                        dbCommand.CommandText = "INSERT into sign_info (NOTE_ID, REQ_DATE, SIGN_DATE, SIGNER_NAME, INSPECT_DATE, INSPECTOR_NAME) values (@NOTE_ID, @REQ_DATE, @SIGN_DATE, @SIGNER_NAME, @INSPECT_DATE, @INSPECTOR_NAME)";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", signInfo.NoteId);
                        dbCommand.Parameters.AddWithValue("@REQ_DATE", signInfo.ReqDate);
                        dbCommand.Parameters.AddWithValue("@SIGN_DATE", signInfo.SignDate);
                        dbCommand.Parameters.AddWithValue("@SIGNER_NAME", signInfo.SignerName);
                        dbCommand.Parameters.AddWithValue("@INSPECT_DATE", signInfo.InspectDate);
                        dbCommand.Parameters.AddWithValue("@INSPECTOR_NAME", signInfo.InspectorName);

                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] InsertSignInfo noteid = [" + signInfo.NoteId + "]", e);
            }
            logger.Debug("============ InsertSignInfo Ended ============");
        }
        #endregion

        #region Update Functions

        /// <summary>
        /// Moves each listed note to destinationProjectId with one prepared command, changing only
        /// PRJ_ID. An empty list runs nothing and returns true. There is no transaction: if the
        /// update for the third note throws, the first two stay moved and the method returns false.
        /// Unlike MoveNoteInfo, this leaves NOTE_MODY_DATE and the note's file_info row untouched.
        /// </summary>
        public bool MoveNoteToAnotherProject(List<string> sourceNoteList, string destinationProjectId)
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET PRJ_ID = @prjId WHERE note_id = @noteId";
                        dbCommand.Parameters.AddWithValue("@prjId", destinationProjectId);
                        // The note id parameter is added once, with no value, and filled in inside
                        // the loop. The same two parameters serve every execution.
                        dbCommand.Parameters.Add("@noteId", OleDbType.Variant);

                        for(int i = 0; i < sourceNoteList.Count; ++i)
                        {
                            // Setting Value in place keeps this parameter second, after @prjId,
                            // which matches its placeholder's position in the statement.
                            dbCommand.Parameters["@noteId"].Value = sourceNoteList[i];
                            dbCommand.ExecuteNonQuery();
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateProjectInfo prjid = [" + destinationProjectId + "]", e);
                return false;
            }
        }

        /** DB 프로젝트 정보 갱신 */
        public bool UpdateProjectInfo(ProjectInfoClass projectinfo)
        {
            logger.Debug("============ UpdateProjectInfo(projectinfo) Started ============");
            logger.Debug("prjid =====> " + projectinfo.PrjId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // Updates twelve descriptive columns of the project found by PRJ_ID.
                        // SECURITY, SHARE, SIBLING, STATUS2, TRANSFER_DATE, AUTO_POLICY and
                        // MANAGER_NAME are not in the SET list and keep their stored values; after
                        // insert, STATUS2 is changed in this class only by LockProjectInfo.
                        // @PRJ_ID is added last because the WHERE placeholder comes after all the
                        // SET placeholders. Returns true even when no row matched, because the
                        // affected-row count is not checked.
                        dbCommand.CommandText = "UPDATE project_info SET PRJ_CODE = @PRJ_CODE, DESCRIPTION = @DESCRIPTION, MAJOR_DEPT = @MAJOR_DEPT, MANAGE_DEPT = @MANAGE_DEPT, ORDER_DEPT = @ORDER_DEPT, PARTNER_1 = @PARTNER_1, " +
                            "PARTNER_2 = @PARTNER_2, PRJ_END_DATE = @PRJ_END_DATE, PRJ_STRT_DATE = @PRJ_STRT_DATE, STATUS = @STATUS, TITLE = @TITLE, BUSINESS_NAME = @BUSINESS_NAME WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_CODE", projectinfo.PrjCode);
                        dbCommand.Parameters.AddWithValue("@DESCRIPTION", projectinfo.Description);
                        dbCommand.Parameters.AddWithValue("@MAJOR_DEPT", projectinfo.MajorDept);
                        dbCommand.Parameters.AddWithValue("@MANAGE_DEPT", projectinfo.ManageDept);
                        dbCommand.Parameters.AddWithValue("@ORDER_DEPT", projectinfo.OrderDept);
                        dbCommand.Parameters.AddWithValue("@PARTNER_1", projectinfo.Partner1);
                        dbCommand.Parameters.AddWithValue("@PARTNER_2", projectinfo.Partner2);
                        dbCommand.Parameters.AddWithValue("@PRJ_END_DATE", projectinfo.prjEndDate);
                        dbCommand.Parameters.AddWithValue("@PRJ_STRT_DATE", projectinfo.prjStrtDate);
                        dbCommand.Parameters.AddWithValue("@STATUS", projectinfo.Status);
                        dbCommand.Parameters.AddWithValue("@TITLE", projectinfo.Title);
                        dbCommand.Parameters.AddWithValue("@BUSINESS_NAME", projectinfo.BusinessName);
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", projectinfo.PrjId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateProjectInfo prjid = [" + projectinfo.PrjId + "]", e);
                return false;
            }
            logger.Debug("============ UpdateProjectInfo Ended ============");
            return true;
        }

        /** 프로젝트 내의 노트 파일 목록을 모두 삭제
         * 프로젝트 삭제
         */
        public void DeleteFileList(string prjid)
        {
            logger.Debug("prjid =====> " + prjid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // Removes every file row of the project in one statement. There are no
                        // foreign keys between the tables, so the project's notes and sign rows
                        // are not touched and need their own delete calls.
                        dbCommand.CommandText = "DELETE FROM file_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteFileList prjid = [" + prjid + "]", e);
            }
        }

        /** 노트 없이 첨부파일 추가 시 , 첨부파일 삭제 */
        public void DeleteFileInfo(string fileid)
        {
            logger.Debug("fileid =====> " + fileid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // Deletes at most one row, since FILE_ID is the primary key. An unknown id
                        // deletes nothing and raises no error.
                        dbCommand.CommandText = "DELETE FROM file_info WHERE FILE_ID = @FILE_ID";
                        dbCommand.Parameters.AddWithValue("@FILE_ID", fileid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteFileInfo fileid = [" + fileid + "]", e);
            }
        }

        /** DB 프로젝트 정보 삭제*/
        public void DeleteProjectInfo(string prjid)
        {
            logger.Debug("prjid =====> " + prjid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // Deletes only the project row. Notes, files and sign rows that carry its
                        // PRJ_ID stay unless DeleteNoteInfoPrjId, DeleteFileList and
                        // DeleteSignInfoPrjid are also called. DeleteSignInfoPrjid finds its notes
                        // through note_info, so it has to run before DeleteNoteInfoPrjId.
                        dbCommand.CommandText = "DELETE FROM project_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        dbCommand.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteProjectInfo prjid = [" + prjid + "]", e);
            }
        }

        /// <summary>
        /// Runs the same delete as the string overload, keyed by projectinfo.PrjId. The object must
        /// be non-null, because its id is logged first.
        /// </summary>
        public void DeleteProjectInfo(ProjectInfoClass projectinfo)
        {
            logger.Debug("deleting prjid = " + projectinfo.PrjId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "DELETE FROM project_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", projectinfo.PrjId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteProjectInfo prjid = [" + projectinfo.PrjId + "]", e);
            }
        }

        /// <summary>
        /// Writes status into the project's STATUS2 column as given. It changes no note rows;
        /// LockNoteInfoPrjId does that for the notes of a project.
        /// </summary>
        public void LockProjectInfo(string status, string prjid)
        {
            logger.Debug("status =====> " + status + " : prjid =====> " + prjid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE project_info SET STATUS2 = @STATUS2 WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@STATUS2", status);
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] LockProjectInfo status = [" + status + "], prjid = " + prjid + "]", e);
            }
        }

        /// <summary>
        /// Runs the same update as the other overload, taking the value from projectinfo.Status2.
        /// </summary>
        public void LockProjectInfo(ProjectInfoClass projectinfo)
        {
            logger.Debug("prjid =====> " + projectinfo.PrjId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE project_info SET STATUS2 = @STATUS2 WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@STATUS2", projectinfo.Status2);
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", projectinfo.PrjId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] LockProjectInfo prjid = [" + projectinfo.PrjId + "]", e);
            }
            logger.Debug("============ LockProjectInfo Ended ============");
        }

        /// <summary>
        /// Only refreshes NOTE_MODY_DATE to the current local time. No other note column changes,
        /// and the rest of noteinfo is not read.
        /// </summary>
        public void UpdateSaveNoteInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("noteid = " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateSaveNoteInfo noteid = [" + noteinfo.NoteId + "]", e);
            }
        }

        /// <summary>
        /// Records a signature on the note's sign row: SIGN_DATE becomes the current time and
        /// SIGNER_NAME the note's UserName. It only updates, so a note with no sign_info row (see
        /// InsertSignInfo) still has none afterwards and the method still returns true.
        /// </summary>
        public bool UpdateSignInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("============ UpdateSignInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE sign_info SET SIGN_DATE = @SIGN_DATE, SIGNER_NAME = @SIGNER_NAME WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@SIGN_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@SIGNER_NAME", noteinfo.UserName);
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateSignInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ UpdateSignInfo Ended ============");
            return true;
        }

        /// <summary>
        /// Records an inspection on the note's sign row, with the current time and
        /// inspectorinfo.Name. As with UpdateSignInfo, a missing sign row means nothing changes and
        /// the result is still true. False means the statement threw.
        /// </summary>
        public bool UpdateInspectInfo(NoteInfoClass noteinfo, InspectorInfoClass inspectorinfo)
        {
            logger.Debug("============ UpdateInspectInfo(noteinfo, inspectorinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE sign_info SET INSPECT_DATE = @INSPECT_DATE, INSPECTOR_NAME = @INSPECTOR_NAME WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@INSPECT_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@INSPECTOR_NAME", inspectorinfo.Name);
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateInspectInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ UpdateInspectInfo Ended ============");
            return true;
        }

        /// <summary>
        /// Rewrites the name, password and file id of the inspector with the given INSPECTOR_ID;
        /// the id itself cannot be changed this way. Errors are only logged.
        /// </summary>
        public void UpdateInspectorInfo(InspectorInfoClass inspectorinfo)
        {
            logger.Debug("============ UpdateInspectorInfo(inspectorinfo) Started ============");
            logger.Debug("inspector id =====> " + inspectorinfo.Id);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE inspector_info SET INSPECTOR_NAME = @INSPECTOR_NAME, INSPECTOR_PASSWORD = @INSPECTOR_PASSWORD, FILE_ID = @FILE_ID WHERE INSPECTOR_ID = @INSPECTOR_ID";
                        dbCommand.Parameters.AddWithValue("@INSPECTOR_NAME", inspectorinfo.Name);
                        dbCommand.Parameters.AddWithValue("@INSPECTOR_PASSWORD", inspectorinfo.Password);
                        dbCommand.Parameters.AddWithValue("@FILE_ID", inspectorinfo.FileId);
                        dbCommand.Parameters.AddWithValue("@INSPECTOR_ID", inspectorinfo.Id);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateInspectorInfo inspector id = [" + inspectorinfo + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ UpdateInspectorInfo Ended ============");
        }

        /// <summary>
        /// Changes only the signing password and SIGN_FID of the user with the given USER_ID;
        /// USER_NAME keeps its stored value. When the USER_ID appears in several rows, all of them
        /// change.
        /// </summary>
        public void UpdateSignerInfo(UserInfoClass userinfo)
        {
            logger.Debug("============ UpdateSignerInfo(userinfo) Started ============");
            logger.Debug("userid =====> " + userinfo.Id);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE user_info SET SIGN_PASSWORD = @SIGN_PASSWORD, SIGN_FID = @SIGN_FID WHERE USER_ID = @USER_ID";
                        dbCommand.Parameters.AddWithValue("@SIGN_PASSWORD", userinfo.SignPassword);
                        dbCommand.Parameters.AddWithValue("@SIGN_FID", userinfo.SignFid);
                        dbCommand.Parameters.AddWithValue("@USER_ID", userinfo.Id);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateSignerInfo userid = [" + userinfo.Id + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ UpdateSignerInfo Ended ============");
        }

        /// <summary>
        /// Stamps REQ_DATE on the note's sign row with the current time. No row is added when none
        /// exists.
        /// </summary>
        public void UpdateTimestampRequestSignInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("============ UpdateTimestampRequestSignInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE sign_info SET REQ_DATE = @REQ_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@REQ_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateTimestampRequestSignInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ UpdateTimestampRequestSignInfo Ended ============");
        }

        /// <summary>
        /// Renames a file row to the note title plus an extension chosen from fileType and the note
        /// type. For a title 'Plan', NoteType 'w' and fileType 1, the stored NAME is 'Plan.docx';
        /// with fileType 2 the same note gives 'Plan.pdf'. Only NAME changes; the file on disk,
        /// ALIAS and PATH are not touched.
        /// </summary>
        public void UpdateFileInfo(NoteInfoClass noteinfo, string fileid, int fileType)
        {
            logger.Debug("updating file info. noteid = " + noteinfo.NoteId + ", fileId = " + fileid + ", fileType = " + fileType);
            try
            {
                string extension;
                // fileType 1 selects the note's own document format. Any other value, including 0
                // or a negative number, falls through to .pdf.
                if (fileType == 1)
                {
                    if (noteinfo.NoteType == "e")
                    {
                        extension = ".xlsx";
                    }
                    else if (noteinfo.NoteType == "w")
                    {
                        extension = ".docx";
                    }
                    else
                    {
                        // Any NoteType other than 'e' and 'w', including null or an empty string,
                        // gets .pptx.
                        extension = ".pptx";
                    }
                }
                else
                {
                    extension = ".pdf";
                }

                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE file_info SET NAME = @NAME WHERE FILE_ID = @FILE_ID";
                        // If NoteTitle is null, the concatenation yields just the extension, for
                        // example '.pdf'.
                        dbCommand.Parameters.AddWithValue("@NAME", noteinfo.NoteTitle + extension);
                        dbCommand.Parameters.AddWithValue("@FILE_ID", fileid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateFileInfo noteid = [" + noteinfo.NoteId + "] , fileid = [" + fileid + "]", e);
            }
        }

        /// <summary>
        /// Updates only the note's title, description and creation date. It returns false when the
        /// statement throws and true otherwise, whether or not a row matched.
        /// </summary>
        public bool UpdateNoteInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("updating note info :: noteid =====> " + noteinfo.NoteId);
        
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET NOTE_TITLE = @NOTE_TITLE, DESCRIPTION = @DESCRIPTION, NOTE_CRET_DATE = @NOTE_CRET_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_TITLE", noteinfo.NoteTitle);
                        dbCommand.Parameters.AddWithValue("@DESCRIPTION", noteinfo.Description);
                        dbCommand.Parameters.AddWithValue("@NOTE_CRET_DATE", noteinfo.NoteCretDate);
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Eror] UpdateNoteInfo noteid = [" + noteinfo.NoteId + "]", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites most note columns from noteinfo. VERSION, STATUS2 and NOTE_CONTENT are not in
        /// the SET list and keep their stored values. A null PreserveFile is stored as an empty
        /// string, as InsertNoteInfo does.
        /// </summary>
        public bool UpdateNoteInfoAll(NoteInfoClass noteinfo)
        {
            logger.Debug("============ UpdateNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET NOTE_FILE = @NOTE_FILE, NOTE_TYPE = @NOTE_TYPE, NOTE_TITLE = @NOTE_TITLE, DESCRIPTION = @DESCRIPTION, PRJ_ID = @PRJ_ID, USER_NAME = @USER_NAME," +
                           " MODY_NAME = @MODY_NAME, NOTE_CRET_DATE = @NOTE_CRET_DATE, NOTE_MODY_DATE = @NOTE_MODY_DATE, STATUS = @STATUS, PRESERVE_FILE = @PRESERVE_FILE WHERE NOTE_ID = @NOTE_ID";
                        // @NOTE_ID is added last to match the WHERE placeholder, which follows the
                        // eleven SET placeholders in positional binding.
                        dbCommand.Parameters.AddWithValue("@NOTE_FILE", noteinfo.NoteFile);
                        dbCommand.Parameters.AddWithValue("@NOTE_TYPE", noteinfo.NoteType);
                        dbCommand.Parameters.AddWithValue("@NOTE_TITLE", noteinfo.NoteTitle);
                        dbCommand.Parameters.AddWithValue("@DESCRIPTION", noteinfo.Description);
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", noteinfo.PrjId);
                        dbCommand.Parameters.AddWithValue("@USER_NAME", noteinfo.UserName);
                        dbCommand.Parameters.AddWithValue("@MODY_NAME", noteinfo.ModyName);
                        dbCommand.Parameters.AddWithValue("@NOTE_CRET_DATE", noteinfo.NoteCretDate);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", noteinfo.NoteModyDate);
                        dbCommand.Parameters.AddWithValue("@STATUS", noteinfo.Status);
                        dbCommand.Parameters.AddWithValue("@PRESERVE_FILE", (noteinfo.PreserveFile != null) ? noteinfo.PreserveFile : "");
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Eror] UpdateNoteInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ UpdateNoteInfo Ended ============");
            return true;
        }

        /// <summary>
        /// Sets STATUS and refreshes NOTE_MODY_DATE to now for every row with this NOTE_ID. Errors
        /// are only logged; the NoteInfoClass overload forwards to this one.
        /// </summary>
        public void UpdateNoteStatus(string noteId, string noteStatus)
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET STATUS = @STATUS, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@STATUS", noteStatus);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdateNoteStatus noteid = [" + noteId + "]", e);
            }
        }

        public void UpdateNoteStatus(NoteInfoClass noteinfo)
        {
            // Takes NoteId and Status from the object, so noteinfo must not be null.
            UpdateNoteStatus(noteinfo.NoteId, noteinfo.Status);
        }

        /// <summary>
        /// Sets PRESERVE_FILE to the object's PreserveFile and refreshes NOTE_MODY_DATE to now. The
        /// string overload below runs the same statement from plain values.
        /// </summary>
        public void UpdatePreserveFileNoteInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("보존 파일 갱신 :: noteId = " + noteinfo.NoteId + ", preserveFile = " + noteinfo.PreserveFile);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET PRESERVE_FILE = @PRESERVE_FILE, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@PRESERVE_FILE", noteinfo.PreserveFile);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdatePreserveFileNoteInfo noteid = [" + noteinfo.NoteId + "]", e);
            }
        }

        /// <summary>
        /// Runs the same statement as the overload above, from the note id and file value passed
        /// in.
        /// </summary>
        public void UpdatePreserveFileNoteInfo(string noteId, string preserveFile)
        {
            logger.Debug("보존 파일 갱신 :: noteId = " + noteId + ", preserveFile = " + preserveFile);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET PRESERVE_FILE = @PRESERVE_FILE, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@PRESERVE_FILE", preserveFile);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] UpdatePreserveFileNoteInfo noteid = [" + noteId + "]", e);
            }
        }

        #endregion

        #region Delete Functions
        /// <summary>
        /// Deletes every note of the project in one statement. Sign rows are keyed by note id, not
        /// project id, so DeleteSignInfoPrjid has to run before this call, while the notes can
        /// still be found by PRJ_ID.
        /// </summary>
        public void DeleteNoteInfoPrjId(string prjid)
        {
            logger.Debug("============ DeleteNoteInfoPrjId(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "DELETE FROM note_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteNoteInfoPrjId prjid = [" + prjid + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ DeleteNoteInfoPrjId Ended ============");
        }

        /// <summary>
        /// Removes all note rows with this NOTE_ID. The note's sign and file rows are kept.
        /// </summary>
        public void DeleteNoteInfoNoteId(string noteid)
        {
            logger.Debug("============ DeleteNoteInfoNoteId(noteid) Started ============");
            logger.Debug("noteid =====> " + noteid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "DELETE FROM note_info WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteNoteInfoNoteId noteid = [" + noteid + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ DeleteNoteInfoNoteId Ended ============");
        }

        /// <summary>
        /// Runs the same delete as DeleteNoteInfoNoteId, taking the id from noteinfo.
        /// </summary>
        public void DeleteNoteInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("============ DeleteNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "DELETE FROM note_info WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteNoteInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ DeleteNoteInfo Ended ============");
        }

        /// <summary>
        /// Deletes the note's sign row; there is at most one, since NOTE_ID is the key of
        /// sign_info.
        /// </summary>
        public void DeleteSignInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("============ DeleteSignInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "DELETE FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteSignInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ DeleteSignInfo Ended ============");
        }

        /// <summary>
        /// String form of the same delete as the overload above.
        /// </summary>
        public void DeleteSignInfo(string noteid)
        {
            logger.Debug("============ DeleteSignInfo(noteid) Started ============");
            logger.Debug("noteid =====> " + noteid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "DELETE FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteSignInfo noteid = [" + noteid + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ DeleteSignInfo Ended ============");
        }

        /// <summary>
        /// Deletes the sign rows of every note in a project in two phases on one connection. First
        /// it reads the project's notes from note_info into noteList; then it deletes sign_info
        /// rows one note id at a time. The reader is finished and closed before the deletes start,
        /// because a command cannot run again while a reader on its connection is still open. A
        /// project with no notes deletes nothing, and an error partway through leaves the earlier
        /// deletes in place.
        /// </summary>
        public void DeleteSignInfoPrjid(string prjid)
        {
            logger.Debug("============ DeleteSignInfoPrjid(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);
            List<NoteInfoClass> noteList = new List<NoteInfoClass>();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM note_info WHERE PRJ_ID = @PRJ_ID ORDER BY NOTE_CRET_DATE DESC";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            // Clearing the parameters after ExecuteReader does not affect the
                            // running reader. It also leaves the collection empty for the delete
                            // loop, which adds its own @NOTE_ID.
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    // The constructor takes positions 1, 8 and 9 (NOTE_ID, PRJ_ID
                                    // and USER_NAME), and the other fields are filled by position
                                    // below. Only NoteId is read by the delete loop.
                                    NoteInfoClass tempNoteInfo = new NoteInfoClass
                                    (dbDataReader[1].ToString(), dbDataReader[8].ToString(), dbDataReader[9].ToString());
                                    tempNoteInfo.NoteContent = dbDataReader[2].ToString();
                                    tempNoteInfo.NoteFile = dbDataReader[3].ToString();
                                    tempNoteInfo.NoteType = dbDataReader[4].ToString();
                                    // GetInt32 throws on a null VERSION. That ends the read and,
                                    // through the catch, skips all deletes for the project.
                                    tempNoteInfo.Version = dbDataReader.GetInt32(dbDataReader.GetOrdinal("VERSION"));
                                    tempNoteInfo.NoteTitle = dbDataReader[6].ToString();
                                    tempNoteInfo.Description = dbDataReader[7].ToString();
                                    tempNoteInfo.ModyName = dbDataReader[10].ToString();
                                    tempNoteInfo.NoteCretDate = dbDataReader[11].ToString();
                                    tempNoteInfo.NoteModyDate = dbDataReader[12].ToString();
                                    tempNoteInfo.Status = dbDataReader[13].ToString();
                                    tempNoteInfo.Status2 = dbDataReader[14].ToString();
                                    tempNoteInfo.PreserveFile = dbDataReader[15].ToString();
                                    tempNoteInfo.OrgFileName = string.Empty;
                                    tempNoteInfo.PdfFileName = string.Empty;
                                    tempNoteInfo.ModifierId = string.Empty;
                                    tempNoteInfo.Inspector = string.Empty;
                                    tempNoteInfo.LockerId = string.Empty;
                                    tempNoteInfo.LockerName = string.Empty;
                                    tempNoteInfo.RegDate = string.Empty;
                                    noteList.Add(tempNoteInfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                            }
                            dbDataReader.Close();
                        }

                        for (int i = 0; i < noteList.Count; ++i)
                        {
                            dbCommand.CommandText = "DELETE FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                            dbCommand.Parameters.AddWithValue("@NOTE_ID", noteList[i].NoteId);
                            dbCommand.ExecuteNonQuery();
                            // Clearing after each delete keeps exactly one parameter in the
                            // collection, so the next AddWithValue binds to the single
                            // placeholder.
                            dbCommand.Parameters.Clear();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] DeleteSignInfoPrjid prjid = [" + prjid + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            finally
            {
                noteList.Clear();
            }
            logger.Debug("============ DeleteSignInfoPrjid Ended ============");
        }

        #endregion

        #region Lock Functions
        /// <summary>
        /// Sets STATUS2 and refreshes NOTE_MODY_DATE for every note of the project in one
        /// statement. A project with no notes updates nothing and logs no error.
        /// </summary>
        public void LockNoteInfoPrjId(string status, string prjid)
        {
            logger.Debug("============ LockNoteInfoPrjId(status, prjid) Started ============");
            logger.Debug("status =====> " + status);
            logger.Debug("prjid =====> " + prjid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET STATUS2 = @STATUS2, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@STATUS2", status);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] LockNoteInfoPrjId status = [" + status + "], prjid = [" + prjid + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ LockNoteInfoPrjId Ended ============");
        }

        /// <summary>
        /// Makes the same change for the rows of one note id instead of a whole project.
        /// </summary>
        public void LockNoteInfoNoteId(string status, string noteid)
        {
            logger.Debug("============ LockNoteInfoNoteId(status, noteid) Started ============");
            logger.Debug("status =====> " + status);
            logger.Debug("noteid =====> " + noteid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET STATUS2 = @STATUS2, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@STATUS2", status);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteid);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] LockNoteInfoNoteId status = [" + status + "], noteid = [" + noteid + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ LockNoteInfoNoteId Ended ============");
        }

        /// <summary>
        /// Works like LockNoteInfoNoteId, taking the value from noteinfo.Status2 and the id from
        /// noteinfo.NoteId.
        /// </summary>
        public void LockNoteInfo(NoteInfoClass noteinfo)
        {
            logger.Debug("============ LockNoteInfo(noteinfo) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET STATUS2 = @STATUS2, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@STATUS2", noteinfo.Status2);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] LockNoteInfo noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ LockNoteInfo Ended ============");
        }

        /// <summary>
        /// Moves one note to prjId in two independent steps, each with its own connection and
        /// catch. First the note row gets the new PRJ_ID and a fresh NOTE_MODY_DATE; then the
        /// file_info row whose FILE_ID equals the note's NoteFile gets the same PRJ_ID. If the
        /// first step fails, the error is logged and the second step still runs, so the two tables
        /// can end up naming different projects. The file named by PreserveFile is not moved.
        /// </summary>
        public void MoveNoteInfo(NoteInfoClass noteinfo, string prjId)
        {
            logger.Debug("============ MoveNoteInfo(noteinfo, prjid) Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);
            logger.Debug("prjid =====> " + prjId);

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE note_info SET PRJ_ID = @PRJ_ID, NOTE_MODY_DATE = @NOTE_MODY_DATE WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjId);
                        dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteinfo.NoteId);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] MoveNoteInfo prjId = [" + prjId + "], noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "UPDATE file_info SET PRJ_ID = @PRJ_ID WHERE FILE_ID = @FILE_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjId);
                        // NoteFile holds the FILE_ID of the note's document row. RecoverFileList
                        // looks up the same value when it rebuilds missing rows.
                        dbCommand.Parameters.AddWithValue("@FILE_ID", noteinfo.NoteFile);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] MoveFileInfo prjId = [" + prjId + "], noteid = [" + noteinfo.NoteId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
            }
            logger.Debug("============ MoveNoteInfo Ended ============");
        }

        #endregion

        #region Select Functions

        /// <summary>
        /// Appends one UserInfoClass per user_info row to userList, which is not cleared first, so
        /// repeated calls with the same list add duplicates. Returns false both for an empty table
        /// and for an error; in the empty case the list is left unchanged.
        /// </summary>
        public bool SelectUsertList(List<UserInfoClass> userList)
        {
            logger.Debug("============ SelectUsertList(userList) Started ============");
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM user_info";
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            // HasRows is checked first, so an empty table returns false instead of
                            // true with nothing added.
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    UserInfoClass tempUserInfo = new UserInfoClass();
                                    // Position 0 is the autoincrement id and is skipped. Positions
                                    // 1 to 4 follow the CREATE TABLE order.
                                    tempUserInfo.Id = dbDataReader[1].ToString();
                                    tempUserInfo.Name = dbDataReader[2].ToString();
                                    tempUserInfo.SignPassword = dbDataReader[3].ToString();
                                    tempUserInfo.SignFid = dbDataReader[4].ToString();
                                    userList.Add(tempUserInfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectUsertList", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ SelectUsertList Ended ============");
            return true;
        }

        /// <summary>
        /// Fills the passed userinfo from the first user_info row whose USER_NAME matches; further
        /// matches are ignored. userinfo must be non-null, since its Id is logged before the query.
        /// When nothing matches, it returns false and leaves userinfo unchanged.
        /// </summary>
        public bool SelectUserInfo(ref UserInfoClass userinfo, string UserName)
        {
            logger.Debug("============ SelectUserInfo Started ============");
            logger.Debug("userid =====> " + userinfo.Id);
            logger.Debug("username =====> " + UserName);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM user_info WHERE USER_NAME = @USER_NAME";
                        dbCommand.Parameters.AddWithValue("@USER_NAME", UserName);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                // A single Read takes the first row; HasRows has already shown
                                // that one exists.
                                dbDataReader.Read();
                                userinfo.Id = dbDataReader[1].ToString();
                                userinfo.Name = dbDataReader[2].ToString();
                                userinfo.SignPassword = dbDataReader[3].ToString();
                                userinfo.SignFid = dbDataReader[4].ToString();
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectUserInfo userid = [" + userinfo.Id + "], username = [" + UserName + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ SelectUserInfo Ended ============");
            return true;
        }

        /// <summary>
        /// Appends every inspector to inspectorList without clearing it first. False means either
        /// no rows or an error.
        /// </summary>
        public bool SelectInspectorList(List<InspectorInfoClass> inspectorList)
        {
            logger.Debug("============ SelectInspectorList(inspectorList) Started ============");

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM inspector_info";
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    InspectorInfoClass tempUserInfo = new InspectorInfoClass();
                                    // inspector_info has no autoincrement column, so position 0
                                    // holds INSPECTOR_ID.
                                    tempUserInfo.Id = dbDataReader[0].ToString();
                                    tempUserInfo.Name = dbDataReader[1].ToString();
                                    tempUserInfo.Password = dbDataReader[2].ToString();
                                    tempUserInfo.FileId = dbDataReader[3].ToString();
                                    inspectorList.Add(tempUserInfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectInspectorList", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ SelectInspectorList Ended ============");
            return true;
        }

        /// <summary>
        /// Fills inspectorinfo from the first inspector_info row with this name and reports the
        /// outcome twice. The return value is true only when a row was found. iCount is set to 1
        /// when found, 0 when no row matched and -1 when the query threw, which tells an empty
        /// result apart from a failure where the bool alone cannot.
        /// </summary>
        public bool SelectInspectorInfo(ref InspectorInfoClass inspectorinfo, ref int iCount, string UserName)
        {
            logger.Debug("============ SelectInspectorInfo(inspectorinfo) Started ============");
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM inspector_info WHERE INSPECTOR_NAME = @INSPECTOR_NAME";
                        dbCommand.Parameters.AddWithValue("@INSPECTOR_NAME", UserName);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                dbDataReader.Read();
                                inspectorinfo.Id = dbDataReader[0].ToString();
                                inspectorinfo.Name = dbDataReader[1].ToString();
                                inspectorinfo.Password = dbDataReader[2].ToString();
                                inspectorinfo.FileId = dbDataReader[3].ToString();
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                iCount = 0;
                                return false;
                            }
                            dbDataReader.Close();
                            iCount = 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectInspectorInfo", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                iCount = -1;
                return false;
            }
            logger.Debug("============ SelectInspectorInfo Ended ============");
            return true;
        }

        /// <summary>
        /// Returns the number of project rows, or 0 when the query fails, so 0 means either an
        /// empty table or an error. The cast to int needs the provider to return the count as a
        /// 32-bit integer; if it does not, the InvalidCastException is caught the same way.
        /// </summary>
        public int SelectProjectCount()
        {
            int iProjectCount = 0;
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();

                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT COUNT(*) FROM project_info";
                        iProjectCount = (int)dbCommand.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectProjectCount", e);
            }
            return iProjectCount;
        }

        /// <summary>
        /// Replaces the contents of projectList with all project rows. The list is cleared before
        /// the query. On an empty table the caller gets an empty list and false; on an error
        /// partway through, false and the rows read before it.
        /// </summary>
        public bool SelectProjectList(ref List<ProjectInfoClass> projectList)
        {
            projectList.Clear();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM project_info";

                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    // The constructor takes PRJ_ID from position 0, and the other
                                    // fields are read by position in CREATE TABLE order. SHARE and
                                    // SIBLING are read by name with GetInt32, which throws on a
                                    // null value and turns the whole call into false.
                                    ProjectInfoClass tempProjectInfo = new ProjectInfoClass(dbDataReader[0].ToString());
                                    tempProjectInfo.PrjCode = dbDataReader[1].ToString();
                                    tempProjectInfo.Description = dbDataReader[2].ToString();
                                    tempProjectInfo.MajorDept = dbDataReader[3].ToString();
                                    tempProjectInfo.ManageDept = dbDataReader[4].ToString();
                                    tempProjectInfo.OrderDept = dbDataReader[5].ToString();
                                    tempProjectInfo.Partner1 = dbDataReader[6].ToString();
                                    tempProjectInfo.Partner2 = dbDataReader[7].ToString();
                                    tempProjectInfo.prjEndDate = dbDataReader[8].ToString();
                                    tempProjectInfo.prjStrtDate = dbDataReader[9].ToString();
                                    tempProjectInfo.Security = dbDataReader[10].ToString();
                                    tempProjectInfo.Share = dbDataReader.GetInt32(dbDataReader.GetOrdinal("SHARE"));
                                    tempProjectInfo.Sibling = dbDataReader.GetInt32(dbDataReader.GetOrdinal("SIBLING"));
                                    tempProjectInfo.Status = dbDataReader[13].ToString();
                                    tempProjectInfo.Status2 = dbDataReader[14].ToString();
                                    tempProjectInfo.Title = dbDataReader[15].ToString();
                                    tempProjectInfo.TransferDate = dbDataReader[16].ToString();
                                    tempProjectInfo.AutoPolicy = dbDataReader[17].ToString();
                                    tempProjectInfo.BusinessName = dbDataReader[18].ToString();
                                    tempProjectInfo.ManagerName = dbDataReader[19].ToString();
                                    // StorageId, LockerId and LockerName have no column in
                                    // project_info, so they are set to empty strings.
                                    tempProjectInfo.StorageId  = string.Empty;
                                    tempProjectInfo.LockerId = string.Empty;
                                    tempProjectInfo.LockerName = string.Empty;
                                    projectList.Add(tempProjectInfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectProejctList", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts the file rows of a project. 0 is also returned when the query throws.
        /// </summary>
        public int SelectFileCount(string prjid)
        {
            logger.Debug("============ SelectFileCount(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);
            int iFileCount = 0;
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT COUNT(*) FROM file_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        iFileCount = (int)dbCommand.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectFileCount prjid = [" + prjid + "]", e);
            }
            logger.Debug("============ SelectFileCount Ended ============");
            return iFileCount;
        }

        /// <summary>
        /// Counts the note rows of a project; 0 stands for both none and failure.
        /// </summary>
        public int SelectNoteCount(string prjid)
        {
            logger.Debug("============ SelectNoteCount(prjid) Started ============");
            logger.Debug("prjid =====> " + prjid);
            int iNoteCount = 0;
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT COUNT(*) FROM note_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        iNoteCount = (int)dbCommand.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectNoteCount prjid = [" + prjid + "]", e);
            }
            logger.Debug("============ SelectNoteCount Ended ============");
            return iNoteCount;
        }

        /// <summary>
        /// Replaces noteList with the project's notes, newest NOTE_CRET_DATE first. The dates are
        /// text, so the order is by string; with the yyyy-MM-dd HH:mm:ss form used elsewhere in
        /// this class, that matches time order. False means no notes (the list is empty, having
        /// been cleared first) or an error (the list holds the rows read before it).
        /// </summary>
        public bool SelectNoteList(List<NoteInfoClass> noteList, string prjid)
        {
            noteList.Clear();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM note_info WHERE PRJ_ID = @PRJ_ID ORDER BY NOTE_CRET_DATE DESC";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    // Positions 1, 8 and 9 give the constructor NOTE_ID, PRJ_ID
                                    // and USER_NAME.
                                    NoteInfoClass tempnoteinfo = new NoteInfoClass(dbDataReader[1].ToString(), dbDataReader[8].ToString(), dbDataReader[9].ToString());
                                    tempnoteinfo.NoteContent = dbDataReader[2].ToString();
                                    tempnoteinfo.NoteFile = dbDataReader[3].ToString();
                                    tempnoteinfo.NoteType = dbDataReader[4].ToString();
                                    // A null VERSION makes GetInt32 throw, so the method returns
                                    // false with only the earlier notes in the list.
                                    tempnoteinfo.Version = dbDataReader.GetInt32(dbDataReader.GetOrdinal("VERSION"));
                                    tempnoteinfo.NoteTitle = dbDataReader[6].ToString();
                                    tempnoteinfo.Description = dbDataReader[7].ToString();
                                    tempnoteinfo.ModyName = dbDataReader[10].ToString();
                                    tempnoteinfo.NoteCretDate = dbDataReader[11].ToString();
                                    tempnoteinfo.NoteModyDate = dbDataReader[12].ToString();
                                    tempnoteinfo.Status = dbDataReader[13].ToString();
                                    tempnoteinfo.Status2 = dbDataReader[14].ToString();

                                    // A stored STATUS2 of 'L' is returned to callers as an empty
                                    // string; every other value passes through. Only this list
                                    // method does so: SelectNoteInfo and DeleteSignInfoPrjid keep
                                    // 'L' as stored.
                                    if ((tempnoteinfo.Status2 != null) && (tempnoteinfo.Status2 == "L"))
                                    {
                                        tempnoteinfo.Status2 = "";
                                    }


                                    tempnoteinfo.PreserveFile = dbDataReader[15].ToString();
                                    // These fields have no note_info column, so each list entry
                                    // gets empty strings for them.
                                    tempnoteinfo.OrgFileName = string.Empty;
                                    tempnoteinfo.PdfFileName = string.Empty;
                                    tempnoteinfo.ModifierId = string.Empty;
                                    tempnoteinfo.Inspector = string.Empty;
                                    tempnoteinfo.LockerId = string.Empty;
                                    tempnoteinfo.LockerName = string.Empty;
                                    tempnoteinfo.RegDate = string.Empty;
                                    noteList.Add(tempnoteinfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectNoteList prjid = [" + prjid + "]", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces fileList with the project's file rows and returns false when there are none or
        /// on error. Unlike SelectFileInfo, which reads by column name, this method reads by
        /// position and so depends on the CREATE TABLE order.
        /// </summary>
        public bool SelectFileList(List<FileInfoClass> fileList, string prjId)
        {
            fileList.Clear();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM file_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjId);

                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    FileInfoClass tempFileInfo = new FileInfoClass(dbDataReader[0].ToString(), dbDataReader[1].ToString());
                                    tempFileInfo.FileRepositoryCode = dbDataReader[2].ToString();
                                    tempFileInfo.ContentType = dbDataReader[3].ToString();
                                    tempFileInfo.Name = dbDataReader[4].ToString();
                                    tempFileInfo.Alias = dbDataReader[5].ToString();
                                    // FILE_SIZE is read as a 32-bit integer. A null size throws,
                                    // which makes the whole call return false and leaves the rows
                                    // already added in the list.
                                    tempFileInfo.FileSize = dbDataReader.GetInt32(dbDataReader.GetOrdinal("FILE_SIZE"));
                                    tempFileInfo.Path = dbDataReader[7].ToString();
                                    tempFileInfo.RegDate = dbDataReader[8].ToString();
                                    tempFileInfo.Md5 = dbDataReader[9].ToString();
                                    fileList.Add(tempFileInfo);
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectFileList prjid = [" + prjId + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                return false;
            }
            logger.Debug("============ SelectFileList Ended ============");
            return true;
        }

        /// <summary>
        /// Fills projectinfo from the row with this PRJ_ID. Since PRJ_ID is the primary key, the
        /// loop runs at most once. StorageId and the locker fields are not touched. Returns false
        /// when no row matches or the read throws.
        /// </summary>
        public bool SelectProjectInfo(ref ProjectInfoClass projectinfo, string prjid)
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM project_info WHERE PRJ_ID = @PRJ_ID";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    projectinfo.PrjId = dbDataReader[0].ToString();
                                    projectinfo.PrjCode = dbDataReader[1].ToString();
                                    projectinfo.Description = dbDataReader[2].ToString();
                                    projectinfo.MajorDept = dbDataReader[3].ToString();
                                    projectinfo.ManageDept = dbDataReader[4].ToString();
                                    projectinfo.OrderDept = dbDataReader[5].ToString();
                                    projectinfo.Partner1 = dbDataReader[6].ToString();
                                    projectinfo.Partner2 = dbDataReader[7].ToString();
                                    projectinfo.prjEndDate = dbDataReader[8].ToString();
                                    projectinfo.prjStrtDate = dbDataReader[9].ToString();
                                    projectinfo.Security = dbDataReader[10].ToString();
                                    projectinfo.Share = dbDataReader.GetInt32(dbDataReader.GetOrdinal("SHARE"));
                                    projectinfo.Sibling = dbDataReader.GetInt32(dbDataReader.GetOrdinal("SIBLING"));
                                    projectinfo.Status = dbDataReader[13].ToString();
                                    projectinfo.Status2 = dbDataReader[14].ToString();
                                    projectinfo.Title = dbDataReader[15].ToString();
                                    projectinfo.TransferDate = dbDataReader[16].ToString();
                                    projectinfo.AutoPolicy = dbDataReader[17].ToString();
                                    projectinfo.BusinessName = dbDataReader[18].ToString();
                                    projectinfo.ManagerName = dbDataReader[19].ToString();
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectProjectInfo prjid = [" + prjid + "]", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 노트id를 전달받아 DB에 저장된 노트 정보를 반환한다.
        /// </summary>
        public bool SelectNoteInfo(out NoteInfoClass noteinfo, string requestNoteId)
        {
            // noteinfo is assigned a new object first, as an out parameter requires, so on false
            // the caller gets an empty NoteInfoClass rather than null.
            noteinfo = new NoteInfoClass();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM note_info WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", requestNoteId);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                // NOTE_ID is not unique in note_info. If several rows match, each
                                // one overwrites the fields and the last row read wins.
                                while (dbDataReader.Read())
                                {
                                    noteinfo.NoteId = dbDataReader[1].ToString();
                                    noteinfo.NoteContent = dbDataReader[2].ToString();
                                    noteinfo.NoteFile = dbDataReader[3].ToString();
                                    noteinfo.NoteType = dbDataReader[4].ToString();
                                    noteinfo.Version = dbDataReader.GetInt32(dbDataReader.GetOrdinal("VERSION"));
                                    noteinfo.NoteTitle = dbDataReader[6].ToString();
                                    noteinfo.Description = dbDataReader[7].ToString();
                                    noteinfo.PrjId = dbDataReader[8].ToString();
                                    noteinfo.UserName = dbDataReader[9].ToString();
                                    noteinfo.ModyName = dbDataReader[10].ToString();
                                    noteinfo.NoteCretDate = dbDataReader[11].ToString();
                                    noteinfo.NoteModyDate = dbDataReader[12].ToString();
                                    noteinfo.Status = dbDataReader[13].ToString();
                                    noteinfo.Status2 = dbDataReader[14].ToString();
                                    noteinfo.PreserveFile = dbDataReader[15].ToString();
                                    logger.Info("검색된 노트. noteId = " + noteinfo.NoteId + " ==> " + noteinfo.NoteTitle + ", noteFile = " + noteinfo.NoteFile + ", notetype = " + noteinfo.NoteType);
                                }
                            }
                            else
                            {
                                logger.Debug("검색된 노트가 없음. noteId = " + requestNoteId);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectNoteInfo noteid = [" + requestNoteId + "]", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up one file row by FILE_ID, reading columns by name so the column order does not
        /// matter. caller is used only in the log line, to show who asked.
        /// </summary>
        public bool SelectFileInfo(out FileInfoClass fileinfo, string fileId, string caller)
        {
            fileinfo = new FileInfoClass();

            // A null, empty or whitespace id returns false before any database work; fileinfo
            // stays the new empty object.
            if (string.IsNullOrWhiteSpace(fileId))
            {
                logger.Info("no fileid");
                return false;
            }

            logger.Debug("selecting file info :: fileId = " + fileId + ", caller = " + caller);

            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM file_info WHERE FILE_ID = @FILE_ID";
                        dbCommand.Parameters.AddWithValue("@FILE_ID", fileId);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    // FILE_ID is the primary key, so at most one row is read.
                                    fileinfo.FileId = dbDataReader["FILE_ID"].ToString();
                                    fileinfo.PrjId = dbDataReader["PRJ_ID"].ToString();
                                    fileinfo.FileRepositoryCode = dbDataReader["FILE_REPOSITORY_CODE"].ToString();
                                    fileinfo.ContentType = dbDataReader["CONTENT_TYPE"].ToString();
                                    fileinfo.Name = dbDataReader["NAME"].ToString();
                                    fileinfo.Alias = dbDataReader["ALIAS"].ToString();
                                    fileinfo.FileSize = dbDataReader.GetInt32(dbDataReader.GetOrdinal("FILE_SIZE"));
                                    fileinfo.Path = dbDataReader["PATH"].ToString();
                                    fileinfo.RegDate = dbDataReader["REG_DATE"].ToString();
                                    fileinfo.Md5 = dbDataReader["MD5"].ToString();
                                }
                            }
                            else
                            {
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectFileInfo fileid = [" + fileId + "]", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills signinfo from the note's sign row; there is at most one, because NOTE_ID is the
        /// key. Returns false when the note has no sign row yet or on error, and leaves signinfo
        /// unchanged in the first case.
        /// </summary>
        public bool SelectSignInfo(ref SignInfoClass signinfo, string noteid)
        {
            logger.Debug("noteid =====> " + noteid);
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        dbCommand.CommandText = "SELECT * FROM sign_info WHERE NOTE_ID = @NOTE_ID";
                        dbCommand.Parameters.AddWithValue("@NOTE_ID", noteid);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            dbCommand.Parameters.Clear();
                            if (dbDataReader.HasRows)
                            {
                                while (dbDataReader.Read())
                                {
                                    signinfo.NoteId = dbDataReader[0].ToString();
                                    signinfo.ReqDate = dbDataReader[1].ToString();
                                    signinfo.SignDate = dbDataReader[2].ToString();
                                    signinfo.SignerName = dbDataReader[3].ToString();
                                    signinfo.InspectDate = dbDataReader[4].ToString();
                                    signinfo.InspectorName = dbDataReader[5].ToString();
                                }
                            }
                            else
                            {
                                logger.Debug("dbDataReader.HasRows =====> " + dbDataReader.HasRows);
                                dbDataReader.Close();
                                return false;
                            }
                            dbDataReader.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Error] SelectSignInfo noteid = [" + noteid + "]", e);
                return false;
            }
            return true;
        }
        #endregion

        #region Data Recovery Function

        /// <summary>
        /// Copies the backup database opened by ConnectionBkDB into the main database, one table at
        /// a time: project_info, note_info, file_info, then sign_info. user_info and inspector_info
        /// are not copied. Each backup table is read through dbBkCommand, and each row is inserted
        /// into the main file through a connection on constr, so InitDB must have set constr. There
        /// is no transaction: the first error stops the copy, keeps the rows already inserted,
        /// shows a message and returns false.
        /// </summary>
        public bool DataRecovery(string strFilePath)
        {
            // Starts as false, so only a run that reaches the end of the try block reports
            // success.
            bool bRet = false;
            try
            {
                /* 백업 DB 정보 조회 */

                #region 프로젝트 정보 Update 하기 

                dbBkCommand.CommandText = "SELECT * FROM project_info";
                // This block needs the backup command from a successful ConnectionBkDB. Without
                // it, the accesses here throw and the catch reports the recovery as failed.
                dbBkDataReader = dbBkCommand.ExecuteReader();

                // An empty backup table is skipped, and the matching main table is left as it is.
                if (dbBkDataReader.HasRows)
                {
                    using (OleDbConnection conn = new OleDbConnection(constr))
                    {
                        conn.Open();
                        using (OleDbCommand dbCommand = new OleDbCommand())
                        {
                            dbCommand.Connection = conn;
                            dbCommand.CommandText = "INSERT into project_info (PRJ_ID, PRJ_CODE, DESCRIPTION, MAJOR_DEPT, MANAGE_DEPT, ORDER_DEPT, " +
                                  "PARTNER_1, PARTNER_2, PRJ_END_DATE, PRJ_STRT_DATE, SECURITY, SHARE, SIBLING, STATUS, STATUS2, " +
                                  "TITLE, TRANSFER_DATE, AUTO_POLICY, BUSINESS_NAME, MANAGER_NAME) " +
                                  "values (@PRJ_ID, @PRJ_CODE, @DESCRIPTION, @MAJOR_DEPT, @MANAGE_DEPT, @ORDER_DEPT, @PARTNER_1," +
                                  " @PARTNER_2, @PRJ_END_DATE, @PRJ_STRT_DATE, @SECURITY, @SHARE, @SIBLING, @STATUS, @STATUS2, " +
                                  "@TITLE, @TRANSFER_DATE, @AUTO_POLICY, @BUSINESS_NAME, @MANAGER_NAME)";

                            // Each backup row becomes one insert. PRJ_ID is the primary key, so a
                            // project that already exists in the main database makes the insert
                            // throw and ends the whole recovery.
                            while (dbBkDataReader.Read())
                            {
                                dbCommand.Parameters.AddWithValue("@PRJ_ID", dbBkDataReader[0].ToString());
                                dbCommand.Parameters.AddWithValue("@PRJ_CODE", dbBkDataReader[1].ToString());
                                dbCommand.Parameters.AddWithValue("@DESCRIPTION", dbBkDataReader[2].ToString());
                                dbCommand.Parameters.AddWithValue("@MAJOR_DEPT", dbBkDataReader[3].ToString());
                                dbCommand.Parameters.AddWithValue("@MANAGE_DEPT", dbBkDataReader[4].ToString());
                                dbCommand.Parameters.AddWithValue("@ORDER_DEPT", dbBkDataReader[5].ToString());
                                dbCommand.Parameters.AddWithValue("@PARTNER_1", dbBkDataReader[6].ToString());
                                dbCommand.Parameters.AddWithValue("@PARTNER_2", dbBkDataReader[7].ToString());
                                dbCommand.Parameters.AddWithValue("@PRJ_END_DATE", dbBkDataReader[8].ToString());
                                dbCommand.Parameters.AddWithValue("@PRJ_STRT_DATE", dbBkDataReader[9].ToString());
                                dbCommand.Parameters.AddWithValue("@SECURITY", dbBkDataReader[10].ToString());
                                dbCommand.Parameters.AddWithValue("@SHARE", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("SHARE")));
                                dbCommand.Parameters.AddWithValue("@SIBLING", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("SIBLING")));
                                dbCommand.Parameters.AddWithValue("@STATUS", dbBkDataReader[13].ToString());
                                dbCommand.Parameters.AddWithValue("@STATUS2", dbBkDataReader[14].ToString());
                                dbCommand.Parameters.AddWithValue("@TITLE", dbBkDataReader[15].ToString());
                                dbCommand.Parameters.AddWithValue("@TRANSFER_DATE", dbBkDataReader[16].ToString());
                                dbCommand.Parameters.AddWithValue("@AUTO_POLICY", dbBkDataReader[17].ToString());
                                dbCommand.Parameters.AddWithValue("@BUSINESS_NAME", dbBkDataReader[18].ToString());
                                dbCommand.Parameters.AddWithValue("@MANAGER_NAME", dbBkDataReader[19].ToString());
                                dbCommand.ExecuteNonQuery();
                                // AddWithValue appends, so the parameters are cleared after each
                                // row. Without this, the collection would grow by twenty
                                // parameters per row.
                                dbCommand.Parameters.Clear();
                            }
                        }
                        dbBkDataReader.Close();
                    }
                }
                #endregion

                #region 노트 정보 Update 하기
                // The reader is closed before dbBkCommand runs its next query, because ADO.NET
                // refuses to execute while a reader on the same connection is open. The close
                // inside the if block covers the non-empty case; this one covers the empty case.
                dbBkDataReader.Close();
                dbBkCommand.CommandText = "SELECT * FROM note_info";
                dbBkDataReader = dbBkCommand.ExecuteReader();

                if (dbBkDataReader.HasRows)
                {
                    using (OleDbConnection conn = new OleDbConnection(constr))
                    {
                        conn.Open();
                        using (OleDbCommand dbCommand = new OleDbCommand())
                        {
                            dbCommand.Connection = conn;
                            dbCommand.CommandText = "INSERT into note_info (NOTE_ID, NOTE_FILE, NOTE_TYPE, VERSION, NOTE_TITLE, DESCRIPTION, PRJ_ID, USER_NAME, MODY_NAME, NOTE_CRET_DATE, NOTE_MODY_DATE, STATUS, STATUS2, PRESERVE_FILE)" +
                                "values (@NOTE_ID, @NOTE_FILE, @NOTE_TYPE, @VERSION, @NOTE_TITLE, @DESCRIPTION, @PRJ_ID, @USER_NAME, @MODY_NAME, @NOTE_CRET_DATE, @NOTE_MODY_DATE, @STATUS, @STATUS2, @PRESERVE_FILE)";

                            while (dbBkDataReader.Read())
                            {
                                // Position 0 (the backup's autoincrement id) and position 2
                                // (NOTE_CONTENT) are not copied. The main database numbers the
                                // rows itself, and NOTE_CONTENT stays null. NOTE_ID has no unique
                                // key, so a note present in both files ends up twice.
                                dbCommand.Parameters.AddWithValue("@NOTE_ID", dbBkDataReader[1].ToString());
                                dbCommand.Parameters.AddWithValue("@NOTE_FILE", dbBkDataReader[3].ToString());
                                dbCommand.Parameters.AddWithValue("@NOTE_TYPE", dbBkDataReader[4].ToString());
                                // A null VERSION in the backup makes GetInt32 throw and stops the
                                // recovery at this note.
                                dbCommand.Parameters.AddWithValue("@VERSION", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("VERSION")));
                                dbCommand.Parameters.AddWithValue("@NOTE_TITLE", dbBkDataReader[6].ToString());
                                dbCommand.Parameters.AddWithValue("@DESCRIPTION", dbBkDataReader[7].ToString());
                                dbCommand.Parameters.AddWithValue("@PRJ_ID", dbBkDataReader[8].ToString());
                                dbCommand.Parameters.AddWithValue("@USER_NAME", dbBkDataReader[9].ToString());
                                dbCommand.Parameters.AddWithValue("@MODY_NAME", dbBkDataReader[10].ToString());
                                dbCommand.Parameters.AddWithValue("@NOTE_CRET_DATE", dbBkDataReader[11].ToString());
                                dbCommand.Parameters.AddWithValue("@NOTE_MODY_DATE", dbBkDataReader[12].ToString());
                                dbCommand.Parameters.AddWithValue("@STATUS", dbBkDataReader[13].ToString());
                                dbCommand.Parameters.AddWithValue("@STATUS2", dbBkDataReader[14].ToString());
                                dbCommand.Parameters.AddWithValue("@PRESERVE_FILE", dbBkDataReader[15].ToString());
                                dbCommand.ExecuteNonQuery();
                                dbCommand.Parameters.Clear();
                            }
                        }
                        dbBkDataReader.Close();
                    }
                }
                #endregion

                #region 첨부 파일 Update 하기 
                dbBkDataReader.Close();
                dbBkCommand.CommandText = "SELECT * FROM file_info";
                dbBkDataReader = dbBkCommand.ExecuteReader();

                if (dbBkDataReader.HasRows)
                {
                    using (OleDbConnection conn = new OleDbConnection(constr))
                    {
                        conn.Open();
                        using (OleDbCommand dbCommand = new OleDbCommand())
                        {
                            dbCommand.Connection = conn;
                            dbCommand.CommandText = "INSERT into file_info (FILE_ID, PRJ_ID, FILE_REPOSITORY_CODE, CONTENT_TYPE, NAME, ALIAS, FILE_SIZE, PATH, REG_DATE, MD5)" +
                                "values (@FILE_ID, @PRJ_ID, @FILE_REPOSITORY_CODE, @CONTENT_TYPE, @NAME, @ALIAS, @FILE_SIZE, @PATH, @REG_DATE, @MD5)";

                            while (dbBkDataReader.Read())
                            {
                                // FILE_ID is the primary key, so a file row already in the main
                                // database ends the recovery with an error. REG_DATE is copied as
                                // stored in the backup, not stamped anew as InsertFileInfo does.
                                dbCommand.Parameters.AddWithValue("@FILE_ID", dbBkDataReader[0].ToString());
                                dbCommand.Parameters.AddWithValue("@PRJ_ID", dbBkDataReader[1].ToString());
                                dbCommand.Parameters.AddWithValue("@FILE_REPOSITORY_CODE", dbBkDataReader[2].ToString());
                                dbCommand.Parameters.AddWithValue("@CONTENT_TYPE", dbBkDataReader[3].ToString());
                                dbCommand.Parameters.AddWithValue("@NAME", dbBkDataReader[4].ToString());
                                dbCommand.Parameters.AddWithValue("@ALIAS", dbBkDataReader[5].ToString());
                                dbCommand.Parameters.AddWithValue("@FILE_SIZE", dbBkDataReader.GetInt32(dbBkDataReader.GetOrdinal("FILE_SIZE")));
                                dbCommand.Parameters.AddWithValue("@PATH", dbBkDataReader[7].ToString());
                                dbCommand.Parameters.AddWithValue("@REG_DATE", dbBkDataReader[8].ToString());
                                dbCommand.Parameters.AddWithValue("@MD5", dbBkDataReader[9].ToString());
                                dbCommand.ExecuteNonQuery();
                                dbCommand.Parameters.Clear();
                            }
                        }
                        dbBkDataReader.Close();
                    }
                }
                #endregion

                #region 결재정보를 Update 하기
                dbBkDataReader.Close();
                dbBkCommand.CommandText = "SELECT * FROM sign_info";
                dbBkDataReader = dbBkCommand.ExecuteReader();

                if (dbBkDataReader.HasRows)
                {
                    using (OleDbConnection conn = new OleDbConnection(constr))
                    {
                        conn.Open();
                        using (OleDbCommand dbCommand = new OleDbCommand())
                        {
                            dbCommand.Connection = conn;
                            dbCommand.CommandText = "INSERT into sign_info (NOTE_ID, REQ_DATE, SIGN_DATE, SIGNER_NAME, INSPECT_DATE, INSPECTOR_NAME) values (@NOTE_ID, @REQ_DATE, @SIGN_DATE, @SIGNER_NAME, @INSPECT_DATE, @INSPECTOR_NAME)";

                            while (dbBkDataReader.Read())
                            {
                                // NOTE_ID is the key of sign_info, so a note that already has a
                                // sign row in the main database makes this insert throw. This last
                                // reader is not closed inside the block; the finally block closes
                                // it.
                                dbCommand.Parameters.AddWithValue("@NOTE_ID", dbBkDataReader[0].ToString());
                                dbCommand.Parameters.AddWithValue("@REQ_DATE", dbBkDataReader[1].ToString());
                                dbCommand.Parameters.AddWithValue("@SIGN_DATE", dbBkDataReader[2].ToString());
                                dbCommand.Parameters.AddWithValue("@SIGNER_NAME", dbBkDataReader[3].ToString());
                                dbCommand.Parameters.AddWithValue("@INSPECT_DATE", dbBkDataReader[4].ToString());
                                dbCommand.Parameters.AddWithValue("@INSPECTOR_NAME", dbBkDataReader[5].ToString());
                                dbCommand.ExecuteNonQuery();
                                dbCommand.Parameters.Clear();
                            }
                        }
                    }
                }
                #endregion

                // Reached only when all four tables were copied, counting tables skipped for
                // having no rows.
                bRet = true;
            }
            catch (Exception e)
            {
                // Besides logging, the failure is shown to the user in a modal MessageBox with the
                // exception text. The call does not return until the box is closed.
                MessageBox.Show("DB 데이터 복구가 실패하였습니다. 관리자에게 문의 바랍니다. - [" + e.Message + "]");
                logger.Error("[Error] DataRecovery filepath = [" + CommonPathDefine.strDataPath + "]", e);
                logger.Error("[Error] Msg => " + e.Message);
                logger.Error("[Error] Msg => " + e.StackTrace);
                bRet = false;
            }
            finally
            {
                // dbBkDataReader can still be open after an exception in the middle of a table, so
                // it is closed here. CloseBkDB then closes it again, along with the command and
                // connection.
                if (dbBkDataReader != null)
                {
                    dbBkDataReader.Close();
                }
                CloseBkDB();
            }

            logger.Debug("============ DataRecovery Ended ============");
            return bRet;
        }

        /// <summary>
        /// 복구 후 과제의 노트 파일 목록을 다시 만든다: a file_info row is added for each note file
        /// (NOTE_FILE) of the project that is in the note folder and has no row. Errors are only logged.
        /// </summary>
        public void RecoverFileList(string prjid)
        {
            RecoverFileRows(prjid, "NOTE_FILE");
        }

        /// <summary>
        /// The same for the notes' PDF files (PRESERVE_FILE), the copies that are shared.
        /// </summary>
        public void RecoverShareFileList(string prjid)
        {
            RecoverFileRows(prjid, "PRESERVE_FILE");
        }

        // column is one of the two note_info column names above.
        private void RecoverFileRows(string prjid, string column)
        {
            logger.Debug("prjid =====> " + prjid + ", column = " + column);
            // The ids are collected first, and the query connection is disposed before any insert,
            // because InsertFileInfo opens its own connection for each row.
            List<string> fileIds = new List<string>();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(constr))
                {
                    conn.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand())
                    {
                        dbCommand.Connection = conn;
                        // column is joined into the SQL text because a column name cannot be a
                        // parameter; the two callers pass fixed names. The NOT IN subquery checks
                        // against every FILE_ID in file_info, not only this project's, so an id
                        // already filed under another project is not rebuilt. A null column value
                        // makes NOT IN unknown in SQL, so notes with null there are not returned.
                        dbCommand.CommandText = "SELECT " + column + " FROM note_info WHERE PRJ_ID = @PRJ_ID AND " + column + " NOT IN (SELECT FILE_ID FROM file_info)";
                        dbCommand.Parameters.AddWithValue("@PRJ_ID", prjid);
                        using (OleDbDataReader dbDataReader = dbCommand.ExecuteReader())
                        {
                            while (dbDataReader.Read())
                            {
                                // Each value is turned to a string; the null check comes later, in
                                // the loop over the ids.
                                fileIds.Add(dbDataReader[0].ToString());
                            }
                        }
                    }
                }

                foreach (string fileId in fileIds)
                {
                    // An empty or whitespace id yields no files and is skipped. Otherwise, files
                    // in CommonPathDefine.strVinePath named after the id with any extension are
                    // matched: the id 'abc' matches 'abc.docx' or 'abc.pdf'. A missing folder
                    // makes GetFiles throw, which ends the loop for all remaining ids.
                    string[] files = string.IsNullOrWhiteSpace(fileId) ? new string[0] : Directory.GetFiles(CommonPathDefine.strVinePath, fileId + ".*");
                    if (files.Length > 0)
                    {
                        // With several matches, the first entry is taken; Directory.GetFiles does
                        // not promise an order.
                        FileInfo file = new FileInfo(files[0]);
                        // The new row takes the id and the project, the extension with its dot as
                        // ContentType ('.docx' for 'abc.docx'), the file name with extension as
                        // Name, and the byte length as FileSize. InsertFileInfo adds the current
                        // time as REG_DATE and logs its own errors instead of throwing, so one
                        // failed insert does not stop the loop.
                        InsertFileInfo(new FileInfoClass(fileId, prjid) { ContentType = file.Extension, Name = file.Name, FileSize = file.Length });
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from the query or the file search are only logged, and rows inserted
                // before the error stay.
                logger.Error("[Error] RecoverFileRows prjid = [" + prjid + "], column = " + column, e);
            }
        }

        #endregion
    }
}
