/*
 * Describes one document by its id, description, Url and DocCode plus several free-text fields;
 * all of them are strings except the nullable Id.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Documents
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class DocumentInfoView
    {

        public int? Id { set; get; }
        public string Description { set; get; }

        public string Url { set; get; }
        public string DocCode { set; get; }

        public string Comment { set; get; }

        public string Conclusion { set; get; }

        /// <summary>
        /// The three Rsr fields are plain strings held beside Comment and Conclusion, with no logic
        /// tying them together.
        /// </summary>
        public string RsrRmrAdtConclusion { set; get; }

        public string RsrRmrAdtReport { set; get; }

        public string RsrRmrLtrDirection { set; get; }
    }

}
