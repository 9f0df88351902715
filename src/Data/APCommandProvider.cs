using Sage.Data.AOF;
using Sage.Configuration;

namespace Sage.MINOVIO.ReportAccessor.Data
{
    public class APCommandProvider : IDbCommands
    {
        private const string _defaultAssembly = "tsPath://Shared/Sage.MINOVIO.APStoredProcedures.dll";
        private const string _defaultType = "Sage.MINOVIO.APStoredProcedures.StoredProcedures";

        public string Command(string commandName)
        {
            return string.Format("CALL {0};{1};{2}", DefaultAssembly, DefaultType, commandName);
        }

        private static string DefaultAssembly
        {
            get { return PathRegistrar.ResolveUrl(_defaultAssembly); }
        }

        private static string DefaultType
        {
            get { return _defaultType; }
        }
    }
}
