// Stand-in for the Reinforced.Typings package, which is not served here: the members that
// EvvaLia's view classes and export generators call, and a small exporter (Main) that writes
// the TypeScript of each [TsInterface] class of an assembly through its generator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Reinforced.Typings.Ast;
using Reinforced.Typings.Attributes;
using Reinforced.Typings.Generators;

namespace Reinforced.Typings.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct)]
    public class TsInterfaceAttribute : Attribute
    {
        public bool IncludeNamespace { get; set; } = true;
        public Type CodeGeneratorType { get; set; }
    }
}

namespace Reinforced.Typings.Ast
{
    public abstract class RtNode
    {
        public abstract void Write(StringBuilder output);
    }

    public class RtRaw : RtNode
    {
        public RtRaw(string rawContent) { RawContent = rawContent; }
        public string RawContent { get; set; }
        public override void Write(StringBuilder output) { output.Append(RawContent).Append(' '); }
    }

    public class RtField
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public abstract class RtCompilationUnit : RtNode
    {
        public string Name { get; set; }
        public List<RtField> Members { get; } = new List<RtField>();
        protected abstract string Keyword { get; }

        public override void Write(StringBuilder output)
        {
            output.Append(Keyword).Append(' ').Append(Name).Append("\n{\n");
            foreach (var member in Members)
                output.Append('\t').Append(member.Name).Append(": ").Append(member.Type).Append(";\n");
            output.Append("}\n");
        }
    }

    public class RtInterface : RtCompilationUnit
    {
        protected override string Keyword { get { return "interface"; } }
    }

    public class RtClass : RtCompilationUnit
    {
        protected override string Keyword { get { return "class"; } }
    }

    public class RtModule
    {
        public List<RtNode> CompilationUnits { get; } = new List<RtNode>();
    }
}

namespace Reinforced.Typings
{
    public class Location
    {
        public RtModule CurrentModule { get; set; }
    }

    public class ExportContext
    {
        public Location Location { get; } = new Location();
    }

    /// <summary>
    /// TypeScript names for .NET types: numbers, strings, booleans, dates, arrays and the
    /// exported classes by their own names.
    /// </summary>
    public class TypeResolver
    {
        public string ResolveTypeName(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) return ResolveTypeName(underlying);
            if (type == typeof(string) || type == typeof(char) || type == typeof(Guid)) return "string";
            if (type == typeof(bool)) return "boolean";
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) return "Date";
            if (type.IsEnum) return "number";
            if (type.IsPrimitive || type == typeof(decimal)) return "number";
            if (type.IsArray) return ResolveTypeName(type.GetElementType()) + "[]";
            if (type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type))
                return "{ [key: " + ResolveTypeName(type.GetGenericArguments()[0]) + "]: " + ResolveTypeName(type.GetGenericArguments()[1]) + " }";
            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
                return ResolveTypeName(type.GetGenericArguments()[0]) + "[]";
            if (type == typeof(object)) return "any";
            return type.Name;
        }
    }

    /// <summary>
    /// Exports the [TsInterface] classes of an assembly: each class's generator builds its node,
    /// which is then added to the module after whatever the generator added itself.
    /// </summary>
    public static class TsExporter
    {
        public static string Export(Assembly assembly, params string[] typeNames)
        {
            var context = new ExportContext();
            context.Location.CurrentModule = new RtModule();
            var resolver = new TypeResolver();
            foreach (var type in assembly.GetTypes().Where(t => t.GetCustomAttribute<TsInterfaceAttribute>() != null && (typeNames.Length == 0 || typeNames.Contains(t.Name) || typeNames.Contains(t.FullName))).OrderBy(t => t.FullName))
            {
                var attribute = type.GetCustomAttribute<TsInterfaceAttribute>();
                var generator = (InterfaceCodeGenerator)Activator.CreateInstance(attribute.CodeGeneratorType ?? typeof(InterfaceCodeGenerator), true);
                generator.Context = context;
                var result = new RtInterface { Name = attribute.IncludeNamespace ? type.FullName : type.Name };
                var node = generator.GenerateNode(type, result, resolver);
                if (node != null) context.Location.CurrentModule.CompilationUnits.Add(node);
            }
            var output = new StringBuilder();
            foreach (var unit in context.Location.CurrentModule.CompilationUnits) unit.Write(output);
            return output.ToString();
        }

        /// <summary>
        /// Reinforced.Typings.exe ASSEMBLY [TYPE ...]: writes the TypeScript of the assembly's
        /// exported classes, or of the named ones, to the standard output.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Reinforced.Typings.exe ASSEMBLY [TYPE ...]");
                return 2;
            }
            Console.Write(Export(Assembly.LoadFrom(args[0]), args.Skip(1).ToArray()));
            return 0;
        }
    }
}

namespace Reinforced.Typings.Generators
{
    public abstract class TsCodeGeneratorBase
    {
        public ExportContext Context { get; set; }
    }

    public class ClassCodeGenerator : TsCodeGeneratorBase
    {
        public virtual RtClass GenerateNode(Type element, RtClass result, TypeResolver resolver)
        {
            return InterfaceCodeGenerator.AddProperties(element, result, resolver);
        }
    }

    public class InterfaceCodeGenerator : TsCodeGeneratorBase
    {
        public virtual RtInterface GenerateNode(Type element, RtInterface result, TypeResolver resolver)
        {
            return AddProperties(element, result, resolver);
        }

        /// <summary>
        /// Only public instance properties become members here. The library's interface export by
        /// default also takes methods, which this stub never writes.
        /// </summary>
        internal static T AddProperties<T>(Type element, T result, TypeResolver resolver) where T : RtCompilationUnit
        {
            foreach (var property in element.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                result.Members.Add(new RtField { Name = property.Name, Type = resolver.ResolveTypeName(property.PropertyType) });
            return result;
        }
    }
}
