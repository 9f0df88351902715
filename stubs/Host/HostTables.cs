/*
 * Stand-in for the accounting host's configuration: the host install folder named by the
 * environment variable TSPATH_ROOT (read on every call; unset means the current directory), its
 * tsPath:// URLs, and the tab-separated text files that hold every host table (a header line with
 * the column names, then one row a line).
 */
using System;
using System.Data;
using System.IO;

namespace Sage.Configuration
{
    public static class PathRegistrar
    {
        private const string UrlPrefix = "tsPath://";

        /// <summary>
        /// tsPath://rest becomes the full path of $TSPATH_ROOT/rest; anything else is returned as it is.
        /// </summary>
        public static string ResolveUrl(string url)
        {
            if (url == null || !url.StartsWith(UrlPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            return Path.GetFullPath(Path.Combine(HostTables.Root, url.Substring(UrlPrefix.Length)));
        }
    }

    internal static class HostTables
    {
        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("TSPATH_ROOT");
                return Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            }
        }

        public static string SharedFolder
        {
            get { return Path.Combine(Root, "Shared"); }
        }

        public static string SharedFile(string fileName)
        {
            return Path.Combine(SharedFolder, fileName);
        }

        /// <summary>
        /// Reads a table of Shared/. A missing file throws.
        /// </summary>
        public static DataTable ReadShared(string fileName)
        {
            return Read(SharedFile(fileName));
        }

        /// <summary>
        /// Every column is a string. A row with more values than the header has columns is
        /// corrupt; a row with fewer leaves the rest empty.
        /// </summary>
        public static DataTable Read(string path)
        {
            var table = new DataTable(Path.GetFileNameWithoutExtension(path));
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0)
            {
                return table;
            }
            foreach (string column in lines[0].TrimEnd('\r').Split('\t'))
            {
                table.Columns.Add(column, typeof(string));
            }
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Length == 0)
                {
                    continue;
                }
                string[] values = line.Split('\t');
                if (values.Length > table.Columns.Count)
                {
                    throw new Exception("Corrupt data");
                }
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// The row of Shared/Users.tsv for the user (name compared ignoring case), or null when
        /// there is none or security is off.
        /// </summary>
        public static DataRow FindUser(string userName)
        {
            if (string.IsNullOrEmpty(userName) || !Sage.GoldInterop.tsxCore.IsSecurityEnabled())
            {
                return null;
            }
            foreach (DataRow row in ReadShared("Users.tsv").Rows)
            {
                if (string.Equals(row["User"].ToString(), userName, StringComparison.OrdinalIgnoreCase))
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// True when the user is active and the password is theirs.
        /// </summary>
        public static bool CanLogIn(string userName, string password)
        {
            DataRow user = FindUser(userName);
            return user != null && user["Status"].ToString() == "Active" && user["Password"].ToString() == password;
        }

        /// <summary>
        /// A data folder path as the host lists it: resolved, with a trailing separator.
        /// </summary>
        public static string DataFolderPath(string url)
        {
            string path = PathRegistrar.ResolveUrl(url);
            Sage.IO.PathUtils.AddTrailingSeparator(ref path);
            return path;
        }
    }
}
