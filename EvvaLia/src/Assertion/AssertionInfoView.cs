/*
 * Plain data for one assertion: nullable ids plus description texts, exported to TypeScript as an
 * interface through the custom export generator.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Assertion
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class AssertionInfoView
    {
        public int? AssrId { get; set; }
        public string AssrDescription { get; set; }
        public string AssrMtdReference { get; set; }
        public string AssrTypeDescr { get; set; }
        public int? AssrTypeId { get; set; }
    }
}
