/*
 * One document group row with a nullable Id and ParentId, a numeric No, and FlNo and SortNo as
 * text, exported as a TypeScript interface.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Documents
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class DocGroupView
    {
        public int? Id { set; get; }

        public int? ParentId { set; get; }

        public int No { set; get; }

        public string FlNo { set; get; }

        public string Description { set; get; }

        public string SortNo { set; get; }

        public string FlDescription { set; get; }

    }
}
