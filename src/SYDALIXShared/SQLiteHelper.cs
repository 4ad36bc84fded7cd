/*
 * Wraps one shared sqlite-net SQLiteConnection for the app's local database behind a lazily
 * created singleton. On first use, getObject builds the instance, which sets AppSettings.DbPath to
 * the DbName file under the MyDocuments folder and opens the connection. Later calls return the
 * same instance until closedb drops it. The model classes call getObject at the start of each
 * method, so after closedb they reach a fresh connection. The insert, query, delete and update
 * helpers pass SQL or objects straight to that connection, with overloads that bind arguments to ?
 * placeholders.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Auth;
using SYDALIXShared.Services;

namespace SYDALIXShared
{
    public class SQLiteHelper
    {
        /// <summary>
        /// The single open connection every helper method uses; it is public, so callers can also
        /// reach it directly.
        /// </summary>
        public SQLiteConnection db;
        public static SQLiteHelper sqliteHelper;

        #region CONSTRUCTOR
        /// <summary>
        /// Private, so instances come only from getObject.
        /// </summary>
        private SQLiteHelper()
        {
            AppSettings.DbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), AppSettings.DbName);
            db = new SQLiteConnection(AppSettings.DbPath);
        }
        #endregion

        #region Singleton
        public static SQLiteHelper getObject
        {
            get
            {
                if (sqliteHelper == null)
                {
                    sqliteHelper = new SQLiteHelper();
                }
                return sqliteHelper;

            }
        }
        #endregion

        #region INSERT

        /// <summary>
        /// This method is used to insert data in the Database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tobject"></param>
        public void Insert<T>(T tobject)
        {
            db.Insert(tobject);
        }

        /// <summary>
        /// This method is used to insert data in the Database and get ID.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tobject"></param>
        public int InsertandGetID<T>(T tobject)
        {
            db.Insert(tobject);
            // Reads the rowid of the most recent insert on this connection, which is the row just
            // added because both calls share the connection handle. The 64-bit rowid is cast to
            // int.
            return (int)SQLite3.LastInsertRowid(db.Handle);
        }

        #endregion

        #region TABLE EXIST

        /// <summary>
        /// This method is used to check TABLE exit in DATABASE
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool TableExists<T>(string tableName) where T : new()
        {
            bool result = false;
            try
            {
                string query = string.Format
                    ("SELECT * FROM sqlite_master WHERE type = 'table' AND tbl_name = '{0}'", tableName);
                // The result comes from GetTableInfo: a table with at least one column counts as
                // existing. Otherwise CreateTable<T> builds it from T's attributes and the method
                // still returns true, so the method returns true unless it throws.
                List<SQLiteConnection.ColumnInfo> tableInfo = db.GetTableInfo(tableName);

                if (tableInfo != null && tableInfo.Count > 0)
                {
                    result = true;
                }
                else
                {
                    var tableCreated = db.CreateTable<T>();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        #endregion

        #region SELECT
        public List<T> QueryDatabase<T>(string query) where T : new()
        {
            List<T> obj = db.Query<T>(query);

            if (obj != null)
            {
                return obj;
            }
            else
            {
                return null;
            }
        }

        public List<T> QueryDatabase<T>(string query, params object[] args) where T : new()
        {
            return db.Query<T>(query, args);
        }

        #endregion

        #region DELETE

        public bool DeleteData<T>(object obj) where T : new()
        {
            bool isdeleted = false;
            try
            {
                int numberOfRowsDeleted = 0;


                // Deletes the row of table T whose primary key equals obj. The result is true when
                // a row was removed and false when none had that key.
                numberOfRowsDeleted = db.Delete<T>(obj);
                if ((numberOfRowsDeleted != 0) || (numberOfRowsDeleted > 0))
                    isdeleted = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isdeleted;
        }

        public bool DeleteDataByQuery<T>(string query) where T : new()
        {
            bool isdeleted = false;
            try
            {
                int numberOfRowsDeleted = 0;


                // Execute returns the number of rows changed, so the result is true for one or
                // more rows and false for zero.
                numberOfRowsDeleted = db.Execute(query);
                if ((numberOfRowsDeleted != 0) || (numberOfRowsDeleted > 0))
                    isdeleted = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isdeleted;
        }

        public bool DeleteDataByQuery<T>(string query, params object[] args) where T : new()
        {
            // Arguments bind to the ? placeholders in order; for example, (query, "user", "lic")
            // fills UserName=? and then CustomerLicenseId=?.
            return db.Execute(query, args) > 0;
        }


        #endregion

        #region UPDATE
        public bool UpdateDataByQuery<T>(string query) where T : new()
        {
            bool isUpdated = false;
            try
            {
                int numberOfRowsUpdated = 0;


                numberOfRowsUpdated = db.Execute(query);
                if ((numberOfRowsUpdated != 0) || (numberOfRowsUpdated > 0))
                    isUpdated = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isUpdated;
        }

        public bool UpdateDataByQuery<T>(string query, params object[] args) where T : new()
        {
            return db.Execute(query, args) > 0;
        }

        #endregion

        /// <summary>
        /// Closes the shared connection and drops the cached instance, so the next call through
        /// getObject opens the database again.
        /// </summary>
        public void closedb()
        {
            db.Close();
            sqliteHelper = null;
        }


    }
}
