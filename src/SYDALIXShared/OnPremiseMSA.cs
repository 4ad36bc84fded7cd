/*
 * Stores on-premise domains per customer licence in the OnPremiseMSA SQLite table, with insert,
 * read, update and existence-check methods. Each method takes the shared SQLiteHelper singleton
 * first. Inserts, reads and the existence check call TableExists, which creates the table if it is
 * missing; UpdateOnPremise does not.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SYDALIXShared
{
    [Table("OnPremiseMSA")]
    public class OnPremiseMSA
    {
        private SYDALIXShared.SQLiteHelper sQLiteHelper;

        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }

        [MaxLength(50)]
        public string CustomerLicenseId { get; set; }

        [MaxLength(200)]
        public string OnPremiseMSADomain { get; set; }

        public int InsertOnPremiseMSA(OnPremiseMSA onPremise)
        {
            int ID = 0;
            sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

            // Only licence and domain are copied, so SQLite assigns the ID and the method returns
            // that new rowid.
            OnPremiseMSA model = new OnPremiseMSA
            {
                CustomerLicenseId = onPremise.CustomerLicenseId,
                OnPremiseMSADomain = onPremise.OnPremiseMSADomain
            };

            if (sQLiteHelper.TableExists<OnPremiseMSA>(nameof(OnPremiseMSA)))
            {
                ID = sQLiteHelper.InsertandGetID<OnPremiseMSA>(model);
            }

            return ID;
        }

        public List<OnPremiseMSA> GetOnPremise()
        {
            var List = new List<OnPremiseMSA>();
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<OnPremiseMSA>(nameof(OnPremiseMSA)))
                {
                    // Only two columns are read, so ID is 0 on every returned object. With no
                    // rows, the empty list is returned rather than null.
                    string query = string.Format("Select CustomerLicenseId,OnPremiseMSADomain from OnPremiseMSA");
                    var records = sQLiteHelper.QueryDatabase<OnPremiseMSA>(query);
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

        public OnPremiseMSA GetOnPremise(string customerLicenseId)
        {
            var onPremiseMSA = new OnPremiseMSA();
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<OnPremiseMSA>(nameof(OnPremiseMSA)))
                {
                    // Returns the first matching row, or a new empty object with null fields when
                    // the licence has no row.
                    string query = "Select CustomerLicenseId,OnPremiseMSADomain from OnPremiseMSA where CustomerLicenseId=?";
                    var records = sQLiteHelper.QueryDatabase<OnPremiseMSA>(query, customerLicenseId);
                    if (records != null && records.Count > 0)
                    {
                        onPremiseMSA = records[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return onPremiseMSA;
        }

        /// <summary>
        /// Sets the domain of the given licence's row; other licences keep theirs.
        /// </summary>
        public bool UpdateOnPremise(OnPremiseMSA onPremise)
        {
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;
                string query = "update OnPremiseMSA set OnPremiseMSADomain=? where CustomerLicenseId=?";
                // Returns false when no row has that licence; the update does not add one.
                return sQLiteHelper.UpdateDataByQuery<OnPremiseMSA>(query, onPremise.OnPremiseMSADomain, onPremise.CustomerLicenseId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool IsOnPremiseExist(OnPremiseMSA onPremise)
        {
            bool isExist = false;
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<OnPremiseMSA>(nameof(OnPremiseMSA)))
                {
                    // Matches licence and domain together, so a stored row with the same licence
                    // but another domain counts as absent: stored ("L1", "d1") asked as ("L1",
                    // "d2") gives false. count(*) is aliased as ID so the count lands in the ID
                    // property of the single returned row.
                    string query = "Select count(*) ID from OnPremiseMSA where CustomerLicenseId=? and OnPremiseMSADomain=?";
                    var records = sQLiteHelper.QueryDatabase<OnPremiseMSA>(query, onPremise.CustomerLicenseId, onPremise.OnPremiseMSADomain);
                    if (records[0].ID > 0)
                    {
                        isExist = true;
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isExist;
        }

    }
}
