/*
 * Creates a separate Firebird database for each fixture by running isql-fb against the server on
 * localhost, and disables parallel test runs for the whole assembly. The static Folder is set up
 * once when the class is first used; at that point, database files older than an hour are cleared
 * from the temp folder. Create gives each database a unique file name, creates the empty database,
 * runs the repository script on it and returns the provider connection string. EntityString wraps
 * that string for an Entity Framework model.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace XT.Tests
{
    /// <summary>
    /// Creates a fresh Firebird database from a shipped script (isql-fb against the server on localhost)
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// Static initializer: CreateFolder runs once, before the first use of the class.
        /// </summary>
        public static readonly string Folder = CreateFolder();

        /// <summary>
        /// The environment variable is tried first; otherwise the regex takes the value after
        /// ISC_PASSWORD=, with or without a leading quote, up to a quote or line end.
        /// </summary>
        public static string Password { get; } = Environment.GetEnvironmentVariable("XT_DB_PASSWORD")
            ?? Regex.Match(File.ReadAllText("/etc/firebird/3.0/SYSDBA.password"), "ISC_PASSWORD=\"?([^\"\\n]*)").Groups[1].Value;

        /// <summary>
        /// The repository file at the given path below the repository's root
        /// </summary>
        public static string RepoFile(string path)
        {
            // Walks up from the test binaries' folder until it reaches the folder that holds
            // XT.sln, the repository root.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "XT.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, path);
        }

        /// <summary>
        /// Creates the database name.fdb from the script and returns its provider connection string
        /// </summary>
        public static string Create(string name, string script)
        {
            // Eight hex characters of a new Guid keep names unique, for example core_1a2b3c4d.fdb
            // for the name core.
            string file = Path.Combine(Folder, name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".fdb");
            // The first run has no database argument; the CREATE DATABASE statement goes to
            // isql-fb on standard input.
            Isql("", "CREATE DATABASE 'localhost:" + file + "' USER 'SYSDBA' PASSWORD '" + Password + "' DEFAULT CHARACTER SET UTF8;");
            // The second run connects to the new file and runs the script with -i; standard input
            // stays empty.
            Isql("-user SYSDBA -password " + Password + " localhost:" + file + " -i " + RepoFile(script), null);
            // With pooling off, no connection is kept open once the caller closes it.
            return "User=SYSDBA;Password=" + Password + ";Database=" + file + ";DataSource=localhost;Charset=UTF8;Pooling=false";
        }

        /// <summary>
        /// The EntityClient form of a provider connection string for the model of the given name
        /// </summary>
        public static string EntityString(string model, string providerString)
        {
            return "metadata=res://*/" + model + ".csdl|res://*/" + model + ".ssdl|res://*/" + model
                + ".msl;provider=FirebirdSql.Data.FirebirdClient;provider connection string=\"" + providerString + "\"";
        }

        private static void Isql(string args, string input)
        {
            // -q suppresses the banner and -b makes isql-fb stop at the first error with a
            // non-zero exit code.
            var start = new ProcessStartInfo("isql-fb", "-q -b " + args)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (Process isql = Process.Start(start))
            {
                isql.StandardInput.Write(input ?? string.Empty);
                // Closing standard input ends isql-fb's input, so it finishes once the statements
                // have run.
                isql.StandardInput.Close();
                string output = isql.StandardOutput.ReadToEnd() + isql.StandardError.ReadToEnd();
                isql.WaitForExit();
                // A non-zero exit throws, with the arguments and the combined output in the
                // message.
                if (isql.ExitCode != 0)
                {
                    throw new InvalidOperationException("isql-fb " + args + ": " + output);
                }
            }
        }

        private static string CreateFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "xt-tests");
            Directory.CreateDirectory(folder);
            // Only files older than an hour are deleted, so databases still in use by recent runs
            // are kept.
            new DirectoryInfo(folder).GetFiles("*.fdb").Where(f => f.LastWriteTime < DateTime.Now.AddHours(-1)).ToList().ForEach(f => f.Delete());
            return folder;
        }
    }
}
