/*
 * Maps the UserDefaultLocation table, which stores a named default location with its LocId,
 * ParentId and Type for each user name and licence id. The instance only serves as an access
 * point: each method fetches the shared SQLiteHelper and works on the table. The methods insert a
 * new row, return the first matching row, delete all matching rows, or count them. The user name
 * is matched without case because of the NOCASE column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace SYDALIXShared
{
    [Table("UserDefaultLocation")]
    public class UserDefaultLocation
    {
        SQLiteHelper sQLiteHelper;

        #region Properties

        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }

        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }
        public int LocId { get; set; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        [Column("CreatedDateTime")]
        public DateTime DateTime { get; set; }

        #endregion Properties

        #region Methods

        public void InsertData(UserDefaultLocation user)
        {
            // Copies every column except ID, so each call adds a new row even when the user
            // already has one, and QueryData then returns whichever matching row comes first.
            // Nothing is inserted if the table is missing.
            UserDefaultLocation userDefault = new UserDefaultLocation
            {
                UserName = user.UserName,
                CustomerLicenseId = user.CustomerLicenseId,

                Name = user.Name,
                LocId = user.LocId,
                ParentId = user.ParentId,
                Type = user.Type,
                DateTime=user.DateTime
            };
            sQLiteHelper = SQLiteHelper.getObject;
            if (sQLiteHelper.TableExists<UserDefaultLocation>("UserDefaultLocation"))
            {
                sQLiteHelper.Insert(userDefault);
            }
        }

        public UserDefaultLocation QueryData(string userName, string customerLicenseId)
        {
            UserDefaultLocation location = new UserDefaultLocation();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<UserDefaultLocation>("UserDefaultLocation"))
                {
                    string query = string.Format("Select * from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                    List<UserDefaultLocation> defaultlocation = sQLiteHelper.QueryDatabase<UserDefaultLocation>(query);

                    // Reads only the location columns and the keys, so ID and DateTime of the
                    // returned object stay at defaults; single quotes are doubled to stay inside
                    // the literals.
                    string locationquery = string.Format("Select Name,LocId,ParentId,Type,UserName,CustomerLicenseId from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                    List<UserDefaultLocation> defaultlocationlist = sQLiteHelper.QueryDatabase<UserDefaultLocation>(locationquery);


                    if (defaultlocationlist != null && defaultlocationlist.Count > 0)
                    {
                        // With several defaults stored, only the first returned row is used; with
                        // none, an empty object rather than null is returned.
                        location = defaultlocationlist[0];
                        return location;
                    }
                    return location;
                }
                return location;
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
                // Deletes every row for the pair; the result is whatever DeleteDataByQuery
                // reports.
                string query = string.Format("delete from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                bool result = sQLiteHelper.DeleteDataByQuery<UserDefaultLocation>(query);
                return result;
            }
            catch (Exception ex)
            {
                // The error text goes to the console before the exception is passed on.
                Console.WriteLine("Database Error : " + ex.Message);
                throw ex;
            }

        }

        public bool UserDefaultLocationExists(string userName, string customerLicenseId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // count(*) is aliased as ID so the single count row maps onto this class; 2 stored
                // rows give ID 2 and true, while 0 rows give false.
                string query = string.Format("select count(*) as ID from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                List<UserDefaultLocation> userdefault = sQLiteHelper.QueryDatabase<UserDefaultLocation>(query);
                if (userdefault != null && userdefault[0].ID > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #endregion Methods
    }
}
