/*
 * Editable settings of one file: company, year, task, number, status and licence details.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.FileSettings
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class FileSettingsEditView
    {

        public int Id { set; get; }

        public string FileName { set; get; }

        public string AuditCompanyCode { set; get; }

        public string AuditCompany { set; get; }

        /// <summary>
        /// AuditYear is a nullable decimal here, whereas HeaderView stores AuditYear as int?.
        /// </summary>
        public decimal? AuditYear { set; get; }

        public string MainTask { set; get; }

        public string FileNumber { set; get; }

        public int FileStatus { set; get; }

        public string LicenceNo { set; get; }

        /// <summary>
        /// DateOfIssue and ValidUntil are strings, so this type enforces no date format.
        /// </summary>
        public string DateOfIssue { set; get; }

        public string ValidUntil { set; get; }

        public string Licence { set; get; }

    }
}
