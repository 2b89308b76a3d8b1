/*
 * Header data for a file: company names, year, purpose, file name, number and state as text, plus
 * a demo flag and Version.
 */
using Reinforced.Typings.Attributes;
using System;

namespace EvvaLia.Header
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class HeaderView
    {
        public string AuditedCompany { set; get; }

        public int? AuditYear { set; get; }

        public string AuditMainPurpose { set; get; }

        public string AuditFileName { set; get; }

        public string AuditFileNo { set; get; }

        public string AuditFileState { set; get; }

        public string AuditCompany { set; get; }

        /// <summary>
        /// IsDemoFile is a plain bool, so it reads false when never set.
        /// </summary>
        public bool IsDemoFile { set; get; }

        public string Version { set; get; }

    }
}
