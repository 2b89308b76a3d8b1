/*
 * Two Reinforced.Typings generators run the library's normal interface or class generation, then
 * add a raw export token to the module being written. The view classes' TsInterface attributes
 * select the interface generator.
 */
using System;
using System.Linq.Expressions;
using Reinforced.Typings;
using Reinforced.Typings.Ast;
using Reinforced.Typings.Generators;

namespace EvvaLia
{
    // generates typings with " export interface"
    class ReinforcedTypingsExportInterfaceCodeGenerator : InterfaceCodeGenerator
    {
        public override RtInterface GenerateNode(Type element, RtInterface result, TypeResolver resolver)
        {
            RtInterface generateNode = base.GenerateNode(element, result, resolver);
            // The token goes into the current module's compilation units as its own raw unit, not
            // into the returned node.
            this.Context.Location.CurrentModule.CompilationUnits.Add(new RtRaw("export"));
            return generateNode;
        }
    }

    // generates typings with " export class"
    class ReinforcedTypingsExportClassCodeGenerator : ClassCodeGenerator
    {
        public override RtClass GenerateNode(Type element, RtClass result, TypeResolver resolver)
        {
            RtClass generateNode = base.GenerateNode(element, result, resolver);
            this.Context.Location.CurrentModule.CompilationUnits.Add(new RtRaw("export"));
            return generateNode;
        }

    }

}
