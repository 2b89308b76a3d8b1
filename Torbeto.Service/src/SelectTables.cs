/*
 * Holds the names of the yesNo and CstBsnInfo tables built by SelectService.
 */
namespace Torbeto.Service
{
    public class SelectTables
    {
        public static string YesNo = "yesNo";

        public static string CstBsnInfo = "CstBsnInfo";
    }
}
