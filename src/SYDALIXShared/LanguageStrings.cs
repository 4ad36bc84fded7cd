/*
 * Reads and writes localized text rows in the LocalizedStrings SQLite table, each row scoped by
 * UserName and CustomerLicenseId. QueryData turns a user's rows into a key-to-text dictionary,
 * GetLanguageStrings returns the rows themselves, DeleteLanguageStrings clears them and
 * IsLanguageStringsExist reports whether any are stored. Every method takes the shared
 * SQLiteHelper singleton first, and the queries bind their arguments to ? placeholders.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SYDALIXShared
{
    [Table("LocalizedStrings")]
    public class LanguageStrings
    {
        private SYDALIXShared.SQLiteHelper sQLiteHelper;
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }
        [MaxLength(100)]
        [Collation("NOCASE")]
        [Column("UserName")]
        public string UserName { get; set; }
        [MaxLength(100)]
        [Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }
        [MaxLength(200)]
        public string Key { get; set; }
        [MaxLength(500)]
        public string Text { get; set; }
        /// <summary>
        /// Stored under the column name CreatedDateTime rather than DateTime.
        /// </summary>
        [Column("CreatedDateTime")]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Writes one fixed row, key "test" with text "TestingDB", for the user and licence
        /// currently held in Services.Constants.
        /// </summary>
        public void InsertData()
        {
            sQLiteHelper = SQLiteHelper.getObject;

            LanguageStrings language = new LanguageStrings
            {
                UserName = Services.Constants.UserName,
                CustomerLicenseId = Services.Constants.CustomerLicenseId,
                Key = "test",
                Text = "TestingDB",
                DateTime = DateTime.Now
            };


            sQLiteHelper.Insert<LanguageStrings>(language);
        }

        public Dictionary<string, string> QueryData(string userName, string customerLicenseId)
        {
            Dictionary<string, string> LangStrings = new Dictionary<string, string>();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;

                string query = "Select * from LocalizedStrings where" +
                    " UserName=? and CustomerLicenseId=?";
                var records = sQLiteHelper.QueryDatabase<LanguageStrings>(query, userName, customerLicenseId);
                if (records != null)
                {
                    foreach (LanguageStrings data in records)
                    {
                        // Add throws ArgumentException when two rows of the same user and licence
                        // share a Key, or when a Key is null. That error reaches the caller
                        // through the rethrow below.
                        LangStrings.Add(data.Key, data.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return LangStrings;
        }
        /// <summary>
        /// With the default null arguments the conditions become UserName = NULL, which SQL never
        /// treats as true, so a call with no arguments returns an empty list.
        /// </summary>
        public List<LanguageStrings> GetLanguageStrings(string userName = null, string customerLicenseId = null)
        {
            var LangStrings = new List<LanguageStrings>();
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;

                string query = "Select * from LocalizedStrings where UserName=? and CustomerLicenseId=?";
                var records = sQLiteHelper.QueryDatabase<LanguageStrings>(query, userName, customerLicenseId);
                if (records != null)
                {
                    LangStrings = records;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return LangStrings;
        }

        public bool DeleteLanguageStrings(string userName, string customerLicenseId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;

                string query = "delete from LocalizedStrings where" +
                    " UserName=? and CustomerLicenseId=?";
                return sQLiteHelper.DeleteDataByQuery<LanguageStrings>(query, userName, customerLicenseId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool IsLanguageStringsExist(string userName, string customerLicenseId)
        {
            try
            {
                sQLiteHelper = SQLiteHelper.getObject;

                // count(*) always yields exactly one row, and aliasing it as ID lets it land in
                // the ID property. records[0].ID is therefore the number of matching rows, for
                // example 0 for a user with no stored strings.
                string query = "select count(*) as ID from LocalizedStrings where" +
                    " UserName=? and CustomerLicenseId=?";
                var records = sQLiteHelper.QueryDatabase<LanguageStrings>(query, userName, customerLicenseId);
                if (records != null && records[0].ID > 0)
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
    }

}
