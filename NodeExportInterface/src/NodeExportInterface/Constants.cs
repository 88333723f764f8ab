/*
 * Holds a single public string constant shared across the export interface.
 */
namespace NodeExportInterface
{
    public class Constants
    {
        public const string ServiceAdressSuffix = "NodeExport/";
    }
}
