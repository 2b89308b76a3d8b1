/*
 * Reads the SQL Server instance name from the DbSeverInstance appSetting when the class is first
 * used; DbServer and SetSql put a .\ prefix before it to address a named instance on the local
 * machine.
 */
using System.Configuration;
using Torbeto.Repository.MsSql;

namespace Torbeto.Repository.MsSql
{
    public static class GlobalSettings
    {
        static GlobalSettings()
        {
            DbSeverInstance = ConfigurationManager.AppSettings["DbSeverInstance"];
        }

        /// <summary>
        /// Null when the key is absent. Because the setter is public, a value assigned at run time
        /// replaces the configured one for every later connection.
        /// </summary>
        public static string DbSeverInstance { get; set; }
    }
}
