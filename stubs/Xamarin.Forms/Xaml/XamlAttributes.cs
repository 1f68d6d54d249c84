// Stand-in for Xamarin.Forms.Xaml: XamlCompilation attribute and the parse exception of the XAML loader.
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is ignored here, whereas Xamarin.Forms keeps it in the XamlCompilationOptions
        /// property.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(FormatMessage(message, xmlInfo), innerException)
        {
        }

        static string FormatMessage(string message, IXmlLineInfo xmlinfo)
            => xmlinfo == null || !xmlinfo.HasLineInfo() ? message : $"Position {xmlinfo.LineNumber}:{xmlinfo.LinePosition}. {message}";
    }
}
