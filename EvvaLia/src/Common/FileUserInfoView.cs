/*
 * Describes one user tied to a file by login, role and full name; IsCurrentUser stays false unless
 * it is set.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Common
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class FileUserInfoView
    {
        public string Login { set; get; }

        public string RoleDescription { set; get; }

        public string UserFllName { set; get; }

        public bool IsCurrentUser { set; get; }
    }
}
