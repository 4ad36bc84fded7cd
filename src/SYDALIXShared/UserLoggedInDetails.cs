/*
 * Maps the UserLoggedInDetails table, which records signed-in users with their licence id, a
 * Password value, a remember flag and the row's creation time. The instance is only an access
 * point: each method fetches the shared SQLiteHelper and runs one query on the table, whatever the
 * instance's own properties hold. Callers can add a row, fetch one user, list remembered users or
 * all users newest first, delete a user, or test whether a user has any row. Rows match on user
 * name without case, through the NOCASE column, and on exact licence id.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SYDALIXShared
{
    [Table("UserLoggedInDetails")]
    /// <summary>
    /// Class defines the structure of UserLoggedInDetails table
    /// </summary>
    public class UserLoggedInDetails
    {
        /// <summary>
        /// Only a cache of SQLiteHelper.getObject; every method sets it again before use.
        /// </summary>
        SQLiteHelper sQLiteHelper;

        #region "Properties"
        /// <summary>
        /// Gets or sets the User identifier
        /// </summary>
        /// <value>The identifier.</value>
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// Gets or sets the name of the user
        /// </summary>
        /// <value>The name of the user.</value>
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        /// <value>The id.</value>
        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }
        /// <summary>
        /// Gets or sets the Password
        /// </summary>
        /// <value>The password.</value>
        [MaxLength(100)]
        public string Password { get; set; }
        /// <summary>
        /// Gets or sets the status of remember flag
        /// </summary>
        /// <value><c>true</c> if this instance is remembered; otherwise, <c>false</c>.</value>
        public bool IsRemembered { get; set; }
        /// <summary>
        /// Gets or sets the created on
        /// </summary>
        /// <value>The created on.</value>
        public DateTime CreatedDateTime { get; set; }
        #endregion

        #region "Methods"
        /// <summary>
        /// Inserts the LoggedIn User.
        /// </summary>
        /// <param name="user">The user.</param>
        public void InsertLoggedInUser(UserLoggedInDetails user)
        {
            // Copies every column except ID, so SQLite assigns the key and a second call for the
            // same user adds another row rather than replacing the first; nothing is written if
            // the table is missing.
            UserLoggedInDetails SaveLogInUser = new UserLoggedInDetails
            {
                UserName = user.UserName,
                CustomerLicenseId = user.CustomerLicenseId,
               Password=user.Password,
                IsRemembered=user.IsRemembered,
                CreatedDateTime=user.CreatedDateTime
            };
            sQLiteHelper = SQLiteHelper.getObject;
            if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
            {
                sQLiteHelper.Insert(SaveLogInUser);
            }
        }
        /// <summary>
        /// Gets the LoggedIn user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="customerLicenseId">The customer license identifier.</param>
        /// <returns></returns>
        public UserLoggedInDetails GetLoggedInUser(string userName,string customerLicenseId)
        {
            UserLoggedInDetails UserValue = new UserLoggedInDetails();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    // Single quotes in both values are doubled so they stay inside the literals; a
                    // null value becomes empty text and matches only empty columns.
                    string query = string.Format("Select * from UserLoggedInDetails where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                    List<UserLoggedInDetails> user = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);

                    if (user != null && user.Count > 0)
                    {
                        // With more than one row for the user, the first returned is used; with
                        // none, an empty object whose ID is 0 comes back, never null.
                        UserValue = user[0];
                        return UserValue;
                    }                   
                    return UserValue;
                }               
                return UserValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Gets the remembered users.
        /// </summary>
        /// <returns></returns>
        public List<UserLoggedInDetails> GetRememberedUsers()
        {
            List<UserLoggedInDetails> UserValue = new List<UserLoggedInDetails>();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    // Only rows with IsRemembered=1, newest CreatedDateTime first, and an empty
                    // list rather than null when none exist.
                    string query = string.Format("Select * from UserLoggedInDetails where IsRemembered=1 order by CreatedDateTime desc");
                    List<UserLoggedInDetails> user = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);

                    if (user != null && user.Count > 0)
                    {
                        UserValue = user;
                        return UserValue;
                    }
                    return UserValue;
                }
                return UserValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<UserLoggedInDetails> GetLoggedInUsers()
        {
            List<UserLoggedInDetails> UserValue = new List<UserLoggedInDetails>();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    // Every row regardless of the remember flag, newest first, so the most
                    // recently created row is at index 0.
                    string query = string.Format("Select * from UserLoggedInDetails order by CreatedDateTime desc");
                    List<UserLoggedInDetails> user = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                    if (user != null && user.Count > 0)
                    {
                        UserValue = user;
                        return UserValue;
                    }
                    return UserValue;
                }
                return UserValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Deletes the loggedIn user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="customerLicenseId">The customer license identifier.</param>
        /// <returns></returns>
        public bool DeleteLoggedInUser(string userName, string customerLicenseId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // Removes all rows for the pair, not just one, which matters since repeated
                // inserts can leave several.
                string query = string.Format("delete from UserLoggedInDetails where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                bool result= sQLiteHelper.DeleteDataByQuery<UserLoggedInDetails>(query);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

           
        }
        public bool IsUserLoggedIn(string userName, string customerLicenseId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;
                // count(*) is aliased as ID so the result maps onto this class; for example, 3
                // matching rows give ID 3 and true, and none give 0 and false.
                string query = string.Format("select count(*) as ID from UserLoggedInDetails where UserName='{0}' and CustomerLicenseId='{1}'", userName?.Replace("'", "''"), customerLicenseId?.Replace("'", "''"));
                List<UserLoggedInDetails> user = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                // A count with no GROUP BY always returns exactly one row, so index 0 exists
                // whenever the list is not null.
                if (user != null && user[0].ID>0)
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
                // Errors, including a missing table, go to the caller; unlike the readers, this
                // method and DeleteLoggedInUser do not check TableExists first.
                throw ex;
            }
            
        }


        #endregion

    }
}
