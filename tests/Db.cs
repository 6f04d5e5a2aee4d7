using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Data.SqlClient;
using Xunit;

// the tests share one database whose tables some jobs empty (journals, registers, the input graph): one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The database that ./start-db.sh starts: its connection string comes in ENTERPRISE_CONNECTION (./test.sh sets it).
    public static class Db
    {
        public static string ConnectionString
        {
            get
            {
                string cs = Environment.GetEnvironmentVariable("ENTERPRISE_CONNECTION");
                if (string.IsNullOrEmpty(cs))
                    throw new InvalidOperationException("ENTERPRISE_CONNECTION is not set: run the tests with ./test.sh");
                return cs;
            }
        }

        // SQL text for what no job of the libraries writes or reads; parameters as name, value pairs
        public static object Scalar(string sql, params object[] parameters)
        {
            using (var con = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, con))
            {
                // Arguments come in name, value pairs. An odd count makes parameters[i + 1] throw
                // IndexOutOfRangeException.
                for (int i = 0; i < parameters.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                con.Open();
                // Only the first column of the first row is returned, and null if there are no
                // rows.
                return cmd.ExecuteScalar();
            }
        }

        // a request over the site's folder, as an ASP.NET host makes it. Mono's first HttpContext puts the site's
        // (web.config) settings in place of the test program's App.config for good: they are put back after it.
        public static void InSite(string dir, Action action)
        {
            // The host path and the program's settings are saved before the site replaces them.
            object appPath = AppDomain.CurrentDomain.GetData(".appPath");
            // This reads a non-public static field. If the field is absent, GetField returns null
            // and the next line throws.
            FieldInfo settings = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object programSettings = settings.GetValue(null);
            AppDomain.CurrentDomain.SetData(".appPath", dir);
            // The page output goes to a StringWriter that is never read.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", dir, "default.aspx", "", new StringWriter()));
            try
            {
                action();
            }
            finally
            {
                // The finally block restores the saved values even when the action throws.
                HttpContext.Current = null;
                AppDomain.CurrentDomain.SetData(".appPath", appPath);
                settings.SetValue(null, programSettings);
            }
        }
    }
}
