/*
 * Builds CALL command strings for procedures in the shared ABStoredProcedures assembly, resolving
 * its tsPath location through PathRegistrar.
 */
using Sage.Data.AOF;
using Sage.Configuration;

namespace Sage.MINOVIO.ReportAccessor.Data
{
    class ABCommandProvider : IDbCommands
    {
        private const string _defaultAssembly = "tsPath://Shared/Sage.MINOVIO.ABStoredProcedures.dll";
        private const string _defaultType = "Sage.MINOVIO.ABStoredProcedures.StoredProcedures";

        public string Command(string commandName)
        {
            // Example: Command("spX") gives CALL, then the resolved assembly path, the type name
            // and spX, joined by semicolons.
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
