// Stand-in for Xamarin.Forms' build (XamlG): gives each .xaml's x:Class a partial part with a field per x:Name
// (outside DataTemplates) and InitializeComponent(), which loads the XAML at run time.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Build
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml"));
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, pair) =>
            {
                var text = pair.Left.GetText(spc.CancellationToken)?.ToString();
                if (text == null) return;
                var code = Generate(text, pair.Right);
                if (code != null)
                    spc.AddSource(Path.GetFileNameWithoutExtension(pair.Left.Path) + "_" + (uint)pair.Left.Path.GetHashCode() + ".xaml.g.cs", SourceText.From(code, Encoding.UTF8));
            });
        }

        static string Generate(string xaml, Compilation compilation)
        {
            var root = XDocument.Parse(xaml).Root;
            var cls = (string)root.Attribute(XName.Get("Class", XamlNs));
            if (cls == null) return null;
            var dot = cls.LastIndexOf('.');
            var fields = new List<KeyValuePair<string, string>>();
            Collect(root, compilation, fields);
            var sb = new StringBuilder();
            if (dot > 0) sb.Append("namespace ").Append(cls.Substring(0, dot)).Append("\n{\n");
            sb.Append("partial class ").Append(cls.Substring(dot + 1)).Append("\n{\n");
            foreach (var f in fields)
                sb.Append("    private ").Append(f.Value).Append(' ').Append(f.Key).Append(";\n");
            sb.Append("    private void InitializeComponent()\n    {\n");
            // The whole XAML text goes into the class as a verbatim string that LoadFromXaml
            // parses at run time, whereas XamlG has InitializeComponent load the page's embedded
            // .xaml resource by its type.
            sb.Append("        global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, ").Append(Literal(xaml)).Append(");\n");
            foreach (var f in fields)
                sb.Append("        ").Append(f.Key).Append(" = global::Xamarin.Forms.NameScopeExtensions.FindByName<").Append(f.Value).Append(">(this, \"").Append(f.Key).Append("\");\n");
            sb.Append("    }\n}\n");
            if (dot > 0) sb.Append("}\n");
            return sb.ToString();
        }

        static void Collect(XElement element, Compilation compilation, List<KeyValuePair<string, string>> fields)
        {
            if (element.Name.LocalName == "DataTemplate") return;
            var name = (string)element.Attribute(XName.Get("Name", XamlNs));
            if (name != null && !element.Name.LocalName.Contains("."))
                fields.Add(new KeyValuePair<string, string>(name, TypeOf(element, compilation)));
            foreach (var child in element.Elements())
                Collect(child, compilation, fields);
        }

        static string TypeOf(XElement element, Compilation compilation)
        {
            // Types come only from the Forms namespace or from a clr-namespace with its assembly
            // part dropped. Other namespaces, which XamlG maps through XmlnsDefinition attributes,
            // give object fields here.
            var ns = element.Name.NamespaceName;
            var local = element.Name.LocalName;
            string[] candidates;
            if (ns == FormsNs)
                candidates = new[] { "Xamarin.Forms." + local, "Xamarin.Forms.Maps." + local };
            else if (ns.StartsWith("clr-namespace:"))
                candidates = new[] { ns.Substring("clr-namespace:".Length).Split(';')[0].Trim() + "." + local };
            else
                return "object";
            foreach (var c in candidates)
                if (compilation.GetTypeByMetadataName(c) != null)
                    return "global::" + c;
            return "global::" + candidates[0];
        }

        static string Literal(string s) => "@\"" + s.Replace("\"", "\"\"") + "\"";
    }
}
