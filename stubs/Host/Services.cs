/*
 * Stand-in for the accounting host's services: terminology (Shared/Descriptions.tsv), the log
 * (Shared/Log.txt), the core interop (security, sign-in, installed applications from
 * Shared/Applications.tsv), report menu designs (Shared/Designs.tsv) and report definitions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.Configuration;
using Sage.Data;

namespace Sage.Business.CRE
{
    public class FormattingService
    {
        /// <summary>
        /// Replaces each [token] that Shared/Descriptions.tsv lists by its text.
        /// </summary>
        public string ReplaceDescriptions(string text)
        {
            var descriptions = new Dictionary<string, string>();
            foreach (DataRow row in HostTables.ReadShared("Descriptions.tsv").Rows)
            {
                descriptions[row["Token"].ToString()] = row["Text"].ToString();
            }
            return Regex.Replace(text, @"\[[^\[\]]*\]",
                match => descriptions.ContainsKey(match.Value) ? descriptions[match.Value] : match.Value);
        }
    }
}

namespace Sage.Logging
{
    public enum LogType
    {
        AppEvent,
        Error
    }

    public enum LogSeverity
    {
        Error,
        Stop
    }

    public class LogEntry
    {
        public LogType LogType { get; set; }
        public LogSeverity Severity { get; set; }
        public string Task { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// Appends the entry to Shared/Log.txt as one line.
        /// </summary>
        public void Create()
        {
            string line = string.Join("\t", DateTime.Now.ToString("o"), LogType, Severity, Task, Message,
                (Details ?? string.Empty).Replace(Environment.NewLine, " "));
            File.AppendAllText(HostTables.SharedFile("Log.txt"), line + Environment.NewLine);
        }
    }
}

namespace Sage.GoldInterop
{
    public static class tsxCore
    {
        /// <summary>
        /// Security is on when the host install has Shared/Users.tsv.
        /// </summary>
        public static bool IsSecurityEnabled()
        {
            return File.Exists(HostTables.SharedFile("Users.tsv"));
        }

        /// <summary>
        /// 0 when the user is active with that password and the folder exists; 1 for a failed
        /// sign-in, 2 for a missing folder.
        /// </summary>
        public static int InitializeSkyfire(string dataFolder, string userName, string password)
        {
            if (!HostTables.CanLogIn(userName, password))
            {
                return 1;
            }
            return Directory.Exists(dataFolder) ? 0 : 2;
        }
    }

    public class tsxInstalledApps
    {
        public class tsInstalledAppInfo
        {
            public string Abbreviation { get; set; }
            public string DisplayName { get; set; }
            public bool EIS_Enabled { get; set; }
        }

        public tsInstalledAppInfo[] GetApplicationInfo()
        {
            return HostTables.ReadShared("Applications.tsv").Rows.Cast<DataRow>()
                .Select(row => new tsInstalledAppInfo
                {
                    Abbreviation = row["Abbreviation"].ToString(),
                    DisplayName = row["DisplayName"].ToString(),
                    EIS_Enabled = string.Equals(row["EISEnabled"].ToString(), "True", StringComparison.OrdinalIgnoreCase)
                })
                .ToArray();
        }
    }
}

namespace Sage.Business.Reporting
{
    public interface IDesignInfo
    {
        string Title { get; }
        int ReportType { get; }
    }

    public interface IDesignInfoCollection : IEnumerable<IDesignInfo>
    {
        int Count { get; }
    }

    public class MnuDesignProvider
    {
        private class DesignInfo : IDesignInfo
        {
            public string Title { get; set; }
            public int ReportType { get; set; }
        }

        private class DesignInfoCollection : List<IDesignInfo>, IDesignInfoCollection
        {
        }

        /// <summary>
        /// The designs of Shared/Designs.tsv that belong to the application.
        /// </summary>
        public IDesignInfoCollection DesignsFromAppAbbreviation(string applicationAbbr)
        {
            var designs = new DesignInfoCollection();
            foreach (DataRow row in HostTables.ReadShared("Designs.tsv").Rows)
            {
                if (string.Equals(row["Application"].ToString(), applicationAbbr, StringComparison.OrdinalIgnoreCase))
                {
                    designs.Add(new DesignInfo { Title = row["Title"].ToString(), ReportType = int.Parse(row["ReportType"].ToString()) });
                }
            }
            return designs;
        }
    }

    /// <summary>
    /// A report definition: a text file whose first line is the description mode (Code or
    /// Description) and each further line a table name and its alias, tab-separated. A table name
    /// is file type, underscore, record type.
    /// </summary>
    public class Report : IDisposable
    {
        private DescriptionModeEnum _descriptionMode;
        private List<KeyValuePair<string, string>> _tables = new List<KeyValuePair<string, string>>();

        public bool Load(string path)
        {
            Dispose();
            if (!File.Exists(path))
            {
                return false;
            }
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0 || !Enum.IsDefined(typeof(DescriptionModeEnum), lines[0].Trim()))
            {
                return false;
            }
            _descriptionMode = (DescriptionModeEnum)Enum.Parse(typeof(DescriptionModeEnum), lines[0].Trim());
            foreach (string line in lines.Skip(1).Where(line => line.Trim().Length > 0))
            {
                string[] parts = line.Trim().Split('\t');
                _tables.Add(new KeyValuePair<string, string>(parts[0], parts.Length > 1 ? parts[1] : parts[0]));
            }
            return true;
        }

        public DescriptionModeEnum GetDescriptionMode(bool fromDesign)
        {
            return _descriptionMode;
        }

        public string[] GetTableNames(bool includeSubreports)
        {
            return _tables.Select(table => table.Key).ToArray();
        }

        public string GetTableAliasForTableName(string tableName)
        {
            return _tables.FirstOrDefault(table => table.Key == tableName).Value;
        }

        public static string GetFileType(string tableName, DescriptionModeEnum descriptionMode)
        {
            int underscore = tableName.IndexOf('_');
            return underscore < 0 ? tableName : tableName.Substring(0, underscore);
        }

        public static string GetRecordType(string tableName, DescriptionModeEnum descriptionMode)
        {
            int underscore = tableName.IndexOf('_');
            return underscore < 0 ? string.Empty : tableName.Substring(underscore + 1);
        }

        public void Dispose()
        {
            _tables.Clear();
        }
    }
}
