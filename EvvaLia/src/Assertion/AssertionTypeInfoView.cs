/*
 * Plain data for an assertion type; AssrTypeId matches AssertionInfoView.AssrTypeId in name and
 * nullable type.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Assertion
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class AssertionTypeInfoView
    {
        public int? AssrTypeId { set; get; }
        public string Name { set; get; }
        public string Description { set; get; }
    }
}
