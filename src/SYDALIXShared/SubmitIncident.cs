/*
 * Maps the Incident table, where each row is an incident queued for upload: its user, licence, the
 * incident as JSON text, an uploaded flag and the server id once known. Its methods act on the
 * table rather than on the instance they are called on, and each fetches the shared SQLiteHelper
 * first. Together they support inserting rows, reading rows with IsUploaded=0 in ID order, marking
 * a row uploaded with its server id, and deleting uploaded rows. Lookups return an empty object or
 * list instead of null when the table is missing or nothing matches.
 */
using System;
using System.Collections.Generic;
using SQLite;
using static SQLite.SQLite3;

namespace SYDALIXShared
{
    [Table("Incident")]
    public class SubmitIncident
    {
        /// <summary>
        /// Only caches SQLiteHelper.getObject; every method assigns it again before use.
        /// </summary>
        SQLiteHelper sQLiteHelper;
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// NOCASE makes comparisons against this column ignore ASCII case, so UserName='ann' also
        /// matches "Ann".
        /// </summary>
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }
        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }
        [MaxLength(8000)]
        public string IncidentData { get; set; }
        public bool IsUploaded { get; set; }
        [Column("CreatedOn")]
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int EntropyIncidentId { get; set; }

        public int InsertData(SubmitIncident incident)
        {
            int id = 0;
            sQLiteHelper = SQLiteHelper.getObject;
            // Copies every column except ID into a fresh object, so the caller's ID is ignored and
            // SQLite assigns a new key.
            SubmitIncident submitincident = new SubmitIncident
            {
                UserName = incident.UserName,
                CustomerLicenseId = incident.CustomerLicenseId,
                IncidentData = incident.IncidentData,
                IsUploaded = incident.IsUploaded,
                CreatedOn = incident.CreatedOn,
                ModifiedOn = incident.ModifiedOn,
                EntropyIncidentId = incident.EntropyIncidentId
            };
            if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
            {
                sQLiteHelper.db.Insert(submitincident);
                // sqlite-net writes the new AutoIncrement key back into the inserted object, and
                // that key is returned; 0 means the table was missing and nothing was inserted.
                id = submitincident.ID;
                return id;
            }
            return id;
        }

        public SubmitIncident QueryData(string userName, string customerLicenseId)
        {
            SubmitIncident submitincident = new SubmitIncident();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Doubling each single quote keeps a name like O'Neil inside the literal as
                    // 'O''Neil'; a null value formats as empty text and matches only empty
                    // columns. Only three columns are read, so ID and the other properties stay at
                    // their defaults.
                    string query = string.Format("Select UserName, CustomerLicenseId,IncidentData  from Incident where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                    List<SubmitIncident> incidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);

                    if (incidents != null && incidents.Count > 0)
                    {
                        // With several rows for the user, the first one the query returns is used.
                        submitincident = incidents[0];
                        return submitincident;
                    }
                    return submitincident;
                }
                return submitincident;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<SubmitIncident> GetIncidents()
        {

            List<SubmitIncident> submitincident = new List<SubmitIncident>();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Ordering by ID sends the earliest-inserted incidents first; the flag, dates
                    // and server id are not read, so they hold defaults.
                    string query = string.Format("select ID, UserName, CustomerLicenseId,IncidentData from Incident where IsUploaded=0 order by ID");
                    List<SubmitIncident> incidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);

                    if (incidents != null && incidents.Count > 0)
                    {
                        submitincident = incidents;
                        return submitincident;
                    }
                    return submitincident;
                }
                return submitincident;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        public SubmitIncident GetTopIncident()
        {

            SubmitIncident submitincident = new SubmitIncident();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Takes the lowest ID whatever its uploaded flag, reading every row to use the
                    // first.
                    string query = string.Format("select ID, UserName, CustomerLicenseId,IncidentData from Incident order by ID");
                    List<SubmitIncident> incidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);

                    if (incidents != null && incidents.Count > 0)
                    {
                        submitincident = incidents[0];
                        return submitincident;
                    }
                    return submitincident;
                }
                return submitincident;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
        public SubmitIncident GetIncident(int id)
        {

            SubmitIncident submitincident = new SubmitIncident();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Finds the row only once it is marked uploaded, and reads EntropyIncidentId
                    // so the caller gets the server id. Example: id 5 with IsUploaded=0 returns an
                    // empty object whose ID is 0.
                    string query = string.Format("select ID,EntropyIncidentId, UserName, CustomerLicenseId,IncidentData from Incident where IsUploaded=1 and ID={0}", id);
                    List<SubmitIncident> incidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);

                    if (incidents != null && incidents.Count > 0)
                    {
                        submitincident = incidents[0];
                        return submitincident;
                    }
                    return submitincident;
                }
                return submitincident;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        /// <summary>
        /// Returns incidents that have at least one IncidentFile row flagged IsUploaded=1, whatever
        /// the incident's own flag.
        /// </summary>
        public List<SubmitIncident> GetFailedIncidents()
        {
            List<SubmitIncident> submitincident = new List<SubmitIncident>();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Only the incident's own columns, once per incident, whatever number of files it has.
                    string query = string.Format("select distinct inc.* from Incident inc inner join IncidentFile incf on inc.ID=incf.IncidentID  where incf.IsUploaded=1 ");
                    List<SubmitIncident> incidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);

                    if (incidents != null && incidents.Count > 0)
                    {
                        submitincident = incidents;
                        return submitincident;
                    }
                    return submitincident;
                }
                return submitincident;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool DeleteData(string userName, string customerLicenseId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // Removes every incident of that user and licence, uploaded or not.
                string query = string.Format("delete from Incident where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                bool result = sQLiteHelper.DeleteDataByQuery<SubmitIncident>(query);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public bool UpdateIncident(int ID, int entropyIncidentId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // Sets the flag and stores the server id in one statement; the row is chosen by
                // the local ID alone.
                string query = string.Format("update Incident set IsUploaded=1,EntropyIncidentId={1} where ID={0} ", ID, entropyIncidentId);
                bool result = sQLiteHelper.UpdateDataByQuery<SubmitIncident>(query);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public bool DeleteIncident(int ID, int entropyIncidentId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // The row must be uploaded and both ids must match; a pending row or a different
                // server id leaves it in place, and the result is what DeleteDataByQuery reports.
                string query = string.Format("delete from Incident where IsUploaded=1 and EntropyIncidentId={1} and  ID={0} ", ID, entropyIncidentId);
                bool result = sQLiteHelper.DeleteDataByQuery<SubmitIncident>(query);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public bool DeleteIncident(int ID)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // Like the overload above, but without checking the server id.
                string query = string.Format("delete from Incident where IsUploaded=1 and ID={0}", ID);
                bool result = sQLiteHelper.DeleteDataByQuery<SubmitIncident>(query);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public int GetIdenetityIncident()
        {
            int id = 0;
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // sqlite_sequence holds the last AUTOINCREMENT value issued for Incident, and
                // aliasing seq as ID lets it map onto this class. Before any insert there is no
                // such row, so indexing [0] throws and the exception is passed on.
                string query = "select seq as ID from sqlite_sequence where name='Incident'";
                List<SubmitIncident> incidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                id = incidents[0].ID;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return id;
        }
    }
}
