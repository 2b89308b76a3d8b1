/*
 * Reads test settings for the SQL Server instance, first from an environment variable and
 * otherwise from a settings.json file. Test parallelization is switched off for the whole assembly
 * because the tests share static connections and repositories.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Torbeto.Tests
{
    /// <summary>The SQL Server stand-in the tests run against (stubs/SqlServer, started by its start.sh).</summary>
    public static class StandIn
    {
        static string Setting(string name, string fallback)
        {
            // The variable name is "SQLSERVER_" plus the name in upper case, so "Instance" is read
            // from SQLSERVER_INSTANCE, and a set variable always wins.
            string env = Environment.GetEnvironmentVariable("SQLSERVER_" + name.ToUpperInvariant());
            if (env != null) return env;
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "stubs", "SqlServer", "settings.json"))) dir = dir.Parent;
            // If no directory from the base directory up to the root contains
            // stubs/SqlServer/settings.json, the fallback is used.
            if (dir == null) return fallback;
            // Only a quoted string value after the key matches, so a number or a missing key also
            // gives the fallback.
            var m = Regex.Match(File.ReadAllText(Path.Combine(dir.FullName, "stubs", "SqlServer", "settings.json")), "\"" + name + "\"\\s*:\\s*\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : fallback;
        }

        public static string SaPassword => Setting("SaPassword", "");
        public static string Instance => Setting("Instance", "TORBETO");
    }
}
