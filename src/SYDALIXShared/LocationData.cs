/*
 * Keeps per-user location data as a JSON string in the LocationData SQLite table, scoped by
 * UserName and CustomerLicenseId. Its methods insert a row, read one back and delete a user's
 * rows.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SYDALIXShared
{
    [Table("LocationData")]
    public class LocationData
    {
        private SYDALIXShared.SQLiteHelper sQLiteHelper;

        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }

        [MaxLength(100)]
        [Column("UserName")]
        [Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100)]
        [Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }

        /// <summary>
        /// Declared as up to 8000 characters; the JSON text is stored and returned as it is,
        /// without parsing here.
        /// </summary>
        [MaxLength(8000)]
        public string LocationJsonData { get; set; }

        [Column("CreatedDateTime")]
        public DateTime DateTime { get; set; }

        public int InsertData(LocationData location)
        {
            int ID = 0;
            sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;
            // Only these four values are copied, so the caller's ID is not used and SQLite assigns
            // a new one. The returned value is that rowid.
            LocationData locationData = new LocationData
            {
                UserName = location.UserName,
                CustomerLicenseId = location.CustomerLicenseId,
                LocationJsonData = location.LocationJsonData,
                DateTime = location.DateTime
            };

            if (sQLiteHelper.TableExists<LocationData>(nameof(LocationData)))
            {
                ID = sQLiteHelper.InsertandGetID<LocationData>(locationData);
            }

            return ID;
        }

        public LocationData QueryData(string userName, string customerLicenseId)
        {
            LocationData locationData = new LocationData();
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<LocationData>(nameof(LocationData)))
                {
                    // Selects three columns, so the returned object's ID and DateTime keep their
                    // defaults. When a user has several rows, the first one SQLite returns is
                    // used, since no order is given.
                    string query = "Select UserName,CustomerLicenseId,LocationJsonData " +
                        " from LocationData where UserName=? and CustomerLicenseId=?";
                    var records = sQLiteHelper.QueryDatabase<LocationData>(query, userName, customerLicenseId);
                    // With no match, the new empty LocationData created above is returned, never
                    // null.
                    if (records != null && records.Count > 0)
                    {
                        locationData = records[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return locationData;
        }

        public bool DeleteData(string userName, string customerLicenseId)
        {
            bool isDeleted = false;
            try
            {
                sQLiteHelper = SYDALIXShared.SQLiteHelper.getObject;

                if (sQLiteHelper.TableExists<LocationData>(nameof(LocationData)))
                {
                    string query = "delete from LocationData where" +
                        " UserName=? and CustomerLicenseId=?";
                    // True when at least one row was removed; a user with no stored row gives
                    // false.
                    isDeleted = sQLiteHelper.DeleteDataByQuery<LocationData>(query, userName, customerLicenseId);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isDeleted;
        }

    }
}
