/*
 * Generic id, name and description; Id is a plain int, so an unset value reads 0, not null.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Common
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class Classification
    {
        public int Id { set; get; }
        public string Name { set; get; }
        public string Description { set; get; }
	}
}
