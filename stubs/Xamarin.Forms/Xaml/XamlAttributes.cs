// Stand-in for Xamarin.Forms.Xaml: XamlCompilation attribute and the parse exception of the XAML loader.
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }

        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(FormatMessage(message, xmlInfo), innerException)
        {
            UnformattedMessage = message;
            XmlInfo = xmlInfo;
        }

        public string UnformattedMessage { get; }
        public IXmlLineInfo XmlInfo { get; }

        static string FormatMessage(string message, IXmlLineInfo xmlinfo)
            => xmlinfo == null || !xmlinfo.HasLineInfo() ? message : $"Position {xmlinfo.LineNumber}:{xmlinfo.LinePosition}. {message}";
    }
}
