/*
 * Stores files attached to incidents as rows of the local SQLite IncidentFile table and tracks
 * which rows are marked uploaded. Each method fetches the shared SQLiteHelper singleton into the
 * sQLiteHelper field before use. Several methods call TableExists first, which creates the table
 * when it is missing. The IsUploaded flag links three methods: UpdateIncidentFile sets it to 1 for
 * all of an incident's files, GetPendingIncidentFiles reads rows at 1, and DeleteIncidentFile
 * removes them only once no row of that incident is left at 0.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SYDALIXShared
{
    #region IncidentFileMOdel

    [Table("IncidentFile")]
    public class IncidentFile
    {
        private SYDALIXShared.SQLiteHelper sQLiteHelper;
        public string id;

        /// <summary>
        /// Primary key of the Form
        /// </summary>
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }
        public int IncidentResponseID { get; set; }

        /// <summary>
        /// IncidentID to identify the incident
        /// </summary>
        public int IncidentID { get; set; }

        /// <summary>
        /// The file's raw bytes are kept in the row itself, and QueryData and
        /// GetPendingIncidentFiles select this column, so their results carry the full content.
        /// </summary>
        public byte[] Stream { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }

        [MaxLength(100)]
        public string Mime { get; set; }

        [MaxLength(100)]
        public string Extension { get; set; }
        /// <summary>
        /// Set to 1 once the file is sent, and only those rows can be removed by
        /// DeleteIncidentFile.
        /// </summary>
        public bool IsUploaded { get; set; }

        [Column("CreatedOn")]
        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }



        #region LocalDBOprations

        /// <summary>
        /// This method is used to insert IncidentFile in the Database
        /// </summary>
        /// <param name="incident"></param>
        public int InsertData(IncidentFile incidentFile)
        {
            // The id stays 0 only if the table check fails. TableExists either returns true or
            // throws, so a call that completes returns the rowid that InsertandGetID reads back
            // for the new row.
            var id = 0;
            sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

            if (sQLiteHelper.TableExists<IncidentFile>(nameof(IncidentFile)))
            {
                id = sQLiteHelper.InsertandGetID<IncidentFile>(incidentFile);
            }

            var query = string.Format("select* from IncidentFile ");
            var list = sQLiteHelper.QueryDatabase<IncidentFile>(query);
            return id;
        }

        /// <summary>
        /// This method is used to query IncidentFile in the database and get value
        /// </summary>
        /// <returns></returns>
        public List<IncidentFile> QueryData(int IncidentID)
        {
            var List = new List<IncidentFile>();
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<IncidentFile>(nameof(IncidentFile)))
                {
                    // Only five columns are selected. IncidentID, IncidentResponseID, IsUploaded
                    // and both dates therefore come back as their defaults (0, false,
                    // DateTime.MinValue) on every returned object. The id is formatted into the
                    // SQL as a quoted literal; for example, 42 becomes IncidentID='42'.
                    string query = string.Format("Select ID, Stream,Name,Mime,Extension from IncidentFile where IncidentID='{0}' ", IncidentID);
                    var records = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                    if (records != null && records.Count > 0)
                    {
                        List = records;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return List;
        }

        /// <summary>
        /// Used to Delete IncidentFile  data from the Database
        /// </summary>
        /// <returns></returns>
        public bool DeleteData(string incidentID)
        {
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;
                // Removes every file of the incident, whether or not it is marked uploaded. The id
                // is bound to the ? placeholder, and the call returns false when no row matched.
                string query = "delete from IncidentFile where IncidentID=? ";
                return sQLiteHelper.DeleteDataByQuery<IncidentFile>(query, incidentID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool UpdateIncidentFile(int incidentID)
        {
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;
                // Marks all of the incident's files at once, including rows already at 1. Returns
                // true when at least one row changed, so an incident with no files gives false.
                string query = string.Format("update IncidentFile set IsUploaded=1 where IncidentID='{0}' ", incidentID);
                var value = sQLiteHelper.UpdateDataByQuery<IncidentFile>(query);

                query = string.Format("select* from IncidentFile ");
                var list = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                return value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool DeleteIncidentFile(int incidentID)
        {
            var value = false;

            try
            {

                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;
                // Finds rows of this incident still at IsUploaded=0; any such row blocks the
                // delete below.
                string pendingQuery = string.Format("select * from IncidentFile where IncidentID={0} and IsUploaded=0", incidentID);
                var list = sQLiteHelper.QueryDatabase<IncidentFile>(pendingQuery);

                // Example: an incident with three files, one still at 0, gives a list of one, so
                // nothing is deleted and false is returned. Once all three are at 1, the list is
                // empty, all three rows go, and the result is true. An incident with no files also
                // gives an empty list, but the delete removes nothing and returns false.
                if (list != null && list.Count == 0)
                {
                    var query = string.Format("delete from IncidentFile where IsUploaded=1 and  IncidentID={0} ", incidentID);
                    value = sQLiteHelper.DeleteDataByQuery<IncidentFile>(query);
                }
                return value;
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// The argument is the incident's ID. Files count here once UpdateIncidentFile has marked
        /// them IsUploaded=1 for the upload that is about to send them.
        /// </summary>
        public List<IncidentFile> GetPendingIncidentFiles(int id)
        {
            var List = new List<IncidentFile>();
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<IncidentFile>(nameof(IncidentFile)))
                {
                    // Uses the same column list as QueryData, limited to rows already set to 1, so
                    // these objects also lack IncidentID and IsUploaded values.
                    string query = string.Format("Select ID, Stream,Name,Mime,Extension from IncidentFile where IncidentID='{0}' and IsUploaded=1 ", id);
                    var records = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                    if (records != null && records.Count > 0)
                    {
                        List = records;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return List;
        }
        public int GetIncidentId(int incidentID)
        {
            var ID = 0;
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<IncidentFile>(nameof(IncidentFile)))
                {
                    // Works as an existence check: it returns the passed id when at least one file
                    // row has it (42 gives 42), and 0 when none does.
                    string query = string.Format("Select IncidentID from IncidentFile where IncidentID='{0}' ", incidentID);
                    var records = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                    if (records != null && records.Count > 0)
                    {
                        ID = records[0].IncidentID;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ID;
        }
        #endregion

    }
    #endregion
}
