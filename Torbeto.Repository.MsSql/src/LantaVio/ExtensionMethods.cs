/*
 * Converts .NET values into SQL literal text for queries built by string formatting, and converts
 * DataRow cells back, treating null and DBNull alike. The nullable ToSql overloads emit the bare
 * word null so values can be inserted unquoted. The SqlTo group either keeps NULL (ToBool, ToInt,
 * ToDecimal, ToDateTime) or replaces it with a default (ToBl with false, ToInt0 and ToDec with 0).
 * Other helpers read and write registry values, scan command-line arguments, find the innermost
 * exception, and point a SqlDataSource at the session's database.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Torbeto.Domain;

namespace LantaVio
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Left unquoted so it reaches SQL as the NULL keyword, not as a string.
        /// </summary>
        private const string sqlNull = "null";

        #region Sql helpers
        public static string ToSql(this bool value)
        {
            return value ? "1" : "0";
        }

        public static string ToSql(this int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// en-US forces a dot as the decimal separator whatever the thread culture is. The format
        /// keeps up to four decimals and drops trailing zeros, so 12.50 gives 12.5 and 1.23456
        /// gives 1.2346.
        /// </summary>
        public static string ToSql(this decimal value)
        {
            NumberFormatInfo nfi = CultureInfo.CreateSpecificCulture("en-US").NumberFormat;
            return value.ToString("0.####", nfi);
        }

        public static string ToSql(this decimal value, int precision)
        {
            NumberFormatInfo nfi = CultureInfo.CreateSpecificCulture("en-US").NumberFormat;
            // Builds a pattern with precision hash places: precision 2 pads 0. to length 4, giving
            // 0.##, so 3.456 becomes 3.46.
            return value.ToString("0.".PadRight(precision + 2, '#'), nfi);
        }

        public static string ToSql(this DateTime value)
        {
            // Month comes first and no part is zero-padded, so month 3, day 5 at 9:07:03 produces
            // 3/5 first and 9:7:3 last, with no milliseconds.
            return DomainHelpers.Args("'{0}/{1}/{2} {3}:{4}:{5}'", value.Month, value.Day, value.Year, value.Hour, value.Minute, value.Second);
        }
        public static string ToLongSql(this DateTime value)
        {
            // Adds the milliseconds padded to three digits, so 7 ms gives .007; the other parts
            // stay unpadded.
            return DomainHelpers.Args("'{0}/{1}/{2} {3}:{4}:{5}.{6}'", value.Month, value.Day, value.Year, value.Hour,
                        value.Minute, value.Second, string.Format("{0:D3}", value.Millisecond));
        }

        public static string ToSql(this string value)
        {
            // Doubling each single quote keeps the value inside one literal, so it's becomes
            // 'it''s'; null becomes the keyword null.
            return (value == null) ? sqlNull : DomainHelpers.Args("'{0}'", value.Replace("'", "''"));
        }

        public static string ToSql(this bool? value)
        {
            return (value != null) ? ToSql(value.Value) : sqlNull;
        }

        public static string ToSql(this int? value)
        {
            return (value != null) ? value.Value.ToSql() : sqlNull;
        }

        public static string ToSql(this decimal? value)
        {
            return (value != null) ? value.Value.ToSql() : sqlNull;
        }

        public static string ToSql(this DateTime? value)
        {
            return (value != null) ? value.Value.ToSql() : sqlNull;
        }
        #endregion

        #region SqlTo
        /// <summary>
        /// Any nonzero number reads as true; text that is not an integer makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static bool? ToBool(this object value)
        {
            if (value == null || value == DBNull.Value) return null;
            return Convert.ToInt32(value) != 0;
        }

        public static bool ToBl(this object value)
        {
            if (value == null || value == DBNull.Value) return false;
            return Convert.ToInt32(value) != 0;
        }

        public static int? ToInt(this object value)
        {
            if (value == null || value == DBNull.Value) return null;
            return Convert.ToInt32(value);
        }

        public static string ToEmpty(this string value)
        {
            if (value == null) return "";
            return value;
        }

        /// <summary>
        /// Whatever DomainHelpers.HasValue rejects gives null; any other text must parse as an
        /// integer or Convert throws.
        /// </summary>
        public static int? ToInt(this string value)
        {
            if (!DomainHelpers.HasValue(value)) return null;
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Like ToInt, except NULL reads as 0, so a stored 0 and a missing value look the same.
        /// </summary>
        public static int ToInt0(this object value)
        {
            if (value == null || value == DBNull.Value) return 0;
            return Convert.ToInt32(value);
        }

        public static decimal? ToDecimal(this object value)
        {
            if (value == null || value == DBNull.Value) return null;
            return Convert.ToDecimal(value);
        }

        /// <summary>
        /// NULL reads as 0, which the account mapping relies on for its sums and balances.
        /// </summary>
        public static decimal ToDec(this object value)
        {
            if (value == null || value == DBNull.Value) return 0;
            return Convert.ToDecimal(value);
        }

        public static DateTime? ToDateTime(this object value)
        {
            if (value == null || value == DBNull.Value) return null;
            return Convert.ToDateTime(value);
        }
        #endregion

        #region Machine registry value
        /// <summary>
        /// When the key is missing under LocalMachine, it is created and then reopened as writable,
        /// because the result of CreateSubKey is not used.
        /// </summary>
        public static void SetMachineRegistryValue(this string keyName, string valueName, string value)
        {
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName, true);
            if (regKey == null)
            {
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyName);
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName, true);
            }
            regKey.SetValue(valueName, value);
        }

        /// <summary>
        /// Returns null when the key or value is absent or the value is blank; any other value
        /// comes back through ToString.
        /// </summary>
        public static string GetMachineRegistryValue(this string keyName, string valueName)
        {
            string result = null;
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
            if (regKey != null)
                if (regKey.GetValueNames().Any(x => x == valueName))
                {
                    result = regKey.GetValue(valueName).ToString();
                    if (result.Trim() == "") result = null;
                }

            return result;
        }
        #endregion

        #region User registry value
        /// <summary>
        /// Same as the machine version, but under the current user's hive.
        /// </summary>
        public static void SetUserRegistryValue(this string keyName, string valueName, string value)
        {
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName, true);
            if (regKey == null)
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName);
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName, true);
            }
            regKey.SetValue(valueName, value);
        }

        /// <summary>
        /// Same lookup rules as the machine version, under the current user's hive.
        /// </summary>
        public static string GetUserRegistryValue(this string keyName, string valueName)
        {
            string result = null;
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName);
            if (regKey != null)
                if (regKey.GetValueNames().Any(x => x == valueName))
                {
                    result = regKey.GetValue(valueName).ToString();
                    if (result.Trim() == "") result = null;
                }

            return result;
        }
        #endregion

        #region Command line arguments
        /// <summary>
        /// Takes the first argument that starts with the key and returns the rest of it. For
        /// example, key /db= with argument /db=Sales gives Sales, and a bare /db= gives null.
        /// Because matching is by prefix, key /d also matches /db=Sales.
        /// </summary>
        public static string GetCommandLineArgumentValue(this string[] arguments, string argumentKey)
        {
            string result = arguments.FirstOrDefault(x => x.StartsWith(argumentKey));
            if (result != null)
            {
                result = result.Substring(argumentKey.Length);
                if (result.Trim() == "") result = null;
            }

            return result;
        }

        public static bool GetCommandLineArgumentPresence(this string[] arguments, string argumentKey)
        {
            return arguments.Any(x => x.StartsWith(argumentKey));
        }
        #endregion

        #region Execute
        /// <summary>
        /// Lets a SQL string run on a chosen server, such as a GetClone result, instead of Main.
        /// </summary>
        public static void Execute(this string sql, DbServer targetServer)
        {
            targetServer.Execute(sql);
        }
        #endregion

        #region Exception
        /// <summary>
        /// Follows InnerException links to the end of the chain, so an SqlException wrapped twice
        /// comes back as the SqlException itself.
        /// </summary>
        public static Exception InnermostException(this Exception exception)
        {
            while (exception.InnerException != null) exception = exception.InnerException;
            return exception;
        }
        #endregion

        #region SetSql
        /// <summary>
        /// Points the data source at the session's database and sets its select text. Without
        /// session credentials, it redirects to the login page and leaves an empty connection
        /// string.
        /// </summary>
        public static void SetSql(this System.Web.UI.WebControls.SqlDataSource ds, string sql)
        {
            try
            {
                if (ds != null)
                {
                    var session = System.Web.HttpContext.Current.Session;

                    string server;
                    object dbName, userId, psw;

                    if (session != null && session["DBName"] != null && session["UserId"] != null && session["Password"] != null)
                    {
                        // The configured string is used as a format pattern for {0} server; the database,
                        // user and password are set through the builder, which quotes them.
                        string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["PrmConnecionString"].ConnectionString;
                        server = @".\" + Torbeto.Repository.MsSql.GlobalSettings.DbSeverInstance;
                        dbName = session["DBName"];
                        userId = session["UserId"];
                        psw = session["Password"];
                        // The configured string is formatted with the server as {0} and empty
                        // strings for {1} to {3}. Keys then set on the builder replace any that
                        // the configured string carried.
                        ds.ConnectionString = new System.Data.SqlClient.SqlConnectionStringBuilder(Torbeto.Domain.DomainHelpers.Args(connectionString, server, "", "", ""))
                            { InitialCatalog = dbName.ToString(), UserID = userId.ToString(), Password = psw.ToString() }.ConnectionString;
                    }
                    else
                    {
                        // RedirectToLoginPage does not end the request, so execution continues and
                        // the select text is still assigned.
                        System.Web.Security.FormsAuthentication.RedirectToLoginPage();
                        ds.ConnectionString = "";
                    }

                    ds.SelectCommand = sql; 
                }
                else throw new Exception("Location: class SqlDataSourceExtensions, Method SetSql, Message: ds is null");
            }
            catch (Exception x)
            {
                // Only the message is kept, so the null-ds text and any failure above reach the
                // caller as a plain Exception.
                throw new Exception(x.Message);
            }
        } 
        #endregion
    }
}
