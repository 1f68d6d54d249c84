// Stand-in for Xamarin.Forms.Xaml: the run-time XAML loader behind InitializeComponent (tree, properties, resources, markup, names, templates, events).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        /// <summary>Applies the XAML to an existing root object (page, view, application) and builds the tree below it.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            new XamlLoader(view, xaml).Load();
            return view;
        }
    }

    internal sealed class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";

        static readonly ConcurrentDictionary<(string, string), Type> TypeCache = new ConcurrentDictionary<(string, string), Type>();

        readonly object _root;
        readonly string _xaml;

        /// <summary>What is being built: the name scope and the objects being built (outermost first).</summary>
        sealed class Context
        {
            public NameScope Scope;
            public List<object> Stack = new List<object>();
        }

        sealed class Markup
        {
            public string Name;
            public XElement Element;
            public readonly List<KeyValuePair<string, object>> Args = new List<KeyValuePair<string, object>>();
        }

        public XamlLoader(object root, string xaml)
        {
            _root = root;
            _xaml = xaml ?? throw new ArgumentNullException(nameof(xaml));
        }

        string Where => _root.GetType().FullName;

        public void Load()
        {
            XDocument doc;
            try { doc = XDocument.Parse(_xaml, LoadOptions.SetLineInfo); }
            catch (XmlException e) { throw new XamlParseException($"{Where}: {e.Message}", null, e); }
            var context = new Context { Scope = new NameScope() };
            if (_root is Element element) element.NameScope = context.Scope;
            BuildElement(doc.Root, context, _root);
        }

        XamlParseException Error(string message, IXmlLineInfo info, Exception inner = null)
            => new XamlParseException($"{message} (in XAML of {Where})", info, inner);

        #region Elements
        object BuildElement(XElement el, Context context, object existing = null)
        {
            var type = existing?.GetType() ?? ResolveType(el.Name, el);

            if (existing == null && typeof(DataTemplate).IsAssignableFrom(type))
                return BuildDataTemplate(el, context);

            var children = el.Elements().ToList();
            var text = children.Count == 0 ? el.Value.Trim() : "";

            if (existing == null && children.Count == 0 && text.Length > 0)
                return ConvertText(text, type, el, context);

            object obj = existing ?? CreateInstance(type, el);

            var name = (string)el.Attribute(XName.Get("Name", XNs));
            if (name != null)
            {
                try { context.Scope.Register(name, obj); }
                catch (ArgumentException e) { throw Error(e.Message, el, e); }
            }

            context.Stack.Add(obj);
            try
            {
                // Resources first, so that the element's own attributes and children find them.
                foreach (var child in children.Where(c => IsPropertyElement(c) && c.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal)))
                    ApplyPropertyElement(obj, child, context);

                foreach (var attr in el.Attributes())
                    ApplyAttribute(obj, attr, el, context);

                bool contentSet = false;
                foreach (var child in children)
                {
                    if (IsPropertyElement(child))
                    {
                        if (!child.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal))
                            ApplyPropertyElement(obj, child, context);
                        continue;
                    }
                    var value = BuildElement(child, context);
                    AddContent(obj, value, KeyOf(child), child, context, ref contentSet);
                }
            }
            finally
            {
                context.Stack.RemoveAt(context.Stack.Count - 1);
            }
            return obj;
        }

        static bool IsPropertyElement(XElement el) => el.Name.LocalName.Contains('.');

        static string KeyOf(XElement el)
            => (string)el.Attribute(XName.Get("Key", XNs));

        object CreateInstance(Type type, XElement el)
        {
            if (type.IsAbstract || type.IsInterface)
                throw Error($"Cannot create an instance of the abstract type {type.FullName}", el);
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                throw Error($"Creating {type.FullName} failed: {e.InnerException?.Message}", el, e.InnerException);
            }
            catch (MissingMethodException e)
            {
                throw Error($"{type.FullName} has no public parameterless constructor", el, e);
            }
        }

        /// <summary>A DataTemplate defers its content: each CreateContent builds a new copy with its own name scope.</summary>
        object BuildDataTemplate(XElement el, Context context)
        {
            var content = el.Elements().Where(c => !IsPropertyElement(c)).ToList();
            if (content.Count > 1) throw Error("A DataTemplate can have only one child", el);
            var contentEl = content.FirstOrDefault();
            var stack = context.Stack.ToList();
            var outerScope = context.Scope;
            var template = new DataTemplate(() =>
            {
                var inner = new Context { Scope = new NameScope(outerScope), Stack = stack.ToList() };
                var obj = BuildElement(contentEl, inner);
                if (obj is Element element) element.NameScope = inner.Scope;
                return obj;
            });
            return template;
        }

        void AddContent(object obj, object value, string key, XElement child, Context context, ref bool contentSet)
        {
            var contentProperty = ContentPropertyName(obj.GetType());
            if (contentProperty != null)
            {
                var target = FindTarget(obj, contentProperty, null);
                if (target.PropertyType == null)
                    throw Error($"Content property {contentProperty} not found on {obj.GetType().Name}", child);
                if (target.PropertyType.IsInstanceOfType(value) || value == null || !IsCollection(target.Get(obj)))
                {
                    if (contentSet) throw Error($"The content of {obj.GetType().Name} ({contentProperty}) is set more than once", child);
                    contentSet = true;
                    SetValue(obj, target, value, false, child, context);
                }
                else
                {
                    AddToCollection(target.Get(obj), value, key, child);
                }
                return;
            }
            if (IsCollection(obj))
            {
                AddToCollection(obj, value, key, child);
                return;
            }
            throw Error($"Can not set the content of {obj.GetType().Name} as it doesn't have a ContentPropertyAttribute", child);
        }

        static readonly ConcurrentDictionary<Type, string> ContentProperties = new ConcurrentDictionary<Type, string>();

        static string ContentPropertyName(Type type)
            => ContentProperties.GetOrAdd(type, t => t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name);

        static bool IsCollection(object o)
            => o is ResourceDictionary
               || o != null && o.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));

        void AddToCollection(object collection, object value, string key, XElement info)
        {
            if (collection == null) throw Error("Cannot add to a collection that is null", info);
            if (collection is ResourceDictionary rd)
            {
                try
                {
                    if (key != null) rd.Add(key, value);
                    else throw Error("Resources in a ResourceDictionary need an x:Key", info);
                }
                catch (ArgumentException e) { throw Error(e.Message, info, e); }
                return;
            }
            var itemInterface = collection.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
            if (itemInterface != null)
            {
                var itemType = itemInterface.GetGenericArguments()[0];
                if (!ValueConversion.TryConvert(value, itemType, out var item))
                    throw Error($"Cannot add {value?.GetType().Name ?? "null"} to a collection of {itemType.Name}", info);
                itemInterface.GetMethod("Add").Invoke(collection, new[] { item });
                return;
            }
            throw Error($"{collection.GetType().Name} is not a collection", info);
        }
        #endregion

        #region Members
        /// <summary>A settable member: a BindableProperty, a CLR property, or both.</summary>
        struct Target
        {
            public BindableProperty Bindable;
            public PropertyInfo Clr;
            public string Name;
            public Type PropertyType => Bindable?.ReturnType ?? Clr?.PropertyType;

            public object Get(object obj)
            {
                if (Clr != null && Clr.GetGetMethod() != null) return Clr.GetValue(obj);
                return null;
            }
        }

        static Target FindTarget(object obj, string name, Type attachedOwner)
        {
            var target = new Target { Name = name };
            target.Bindable = FindBindableProperty(attachedOwner ?? obj.GetType(), name);
            if (attachedOwner == null)
                target.Clr = FindClrProperty(obj.GetType(), name);
            return target;
        }

        static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && typeof(BindableProperty).IsAssignableFrom(f.FieldType)) return (BindableProperty)f.GetValue(null);
            }
            return null;
        }

        static PropertyInfo FindClrProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static EventInfo FindEvent(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var e = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (e != null) return e;
            }
            return null;
        }

        void ApplyAttribute(object obj, XAttribute attr, XElement el, Context context)
        {
            if (attr.IsNamespaceDeclaration) return;
            var ns = attr.Name.NamespaceName;
            // All x: attributes are skipped here, and x:Name is read in BuildElement. So
            // x:Arguments, x:FactoryMethod and x:TypeArguments, which Xamarin.Forms honours, have
            // no effect, and objects come from the parameterless constructor.
            if (ns == XNs) return;

            var local = attr.Name.LocalName;
            Type owner = null;
            var dot = local.LastIndexOf('.');
            if (dot > 0)
            {
                owner = ResolveType(el.GetDefaultNamespace() + local.Substring(0, dot), attr);
                local = local.Substring(dot + 1);
            }
            SetMember(obj, local, owner, attr.Value, attr, context);
        }

        void ApplyPropertyElement(object obj, XElement pe, Context context)
        {
            var local = pe.Name.LocalName;
            var dot = local.LastIndexOf('.');
            var owner = ResolveType(pe.Name.Namespace + local.Substring(0, dot), pe);
            var name = local.Substring(dot + 1);
            Type attachedOwner = owner.IsInstanceOfType(obj) ? null : owner;
            var target = FindTarget(obj, name, attachedOwner);
            if (target.PropertyType == null)
                throw Error($"No property, bindable property, or event found for '{name}' on {obj.GetType().Name}", pe);

            var children = pe.Elements().ToList();
            foreach (var child in children)
            {
                var value = BuildElement(child, context);
                var current = target.Get(obj);
                if (children.Count == 1 && (value == null || target.PropertyType.IsInstanceOfType(value)) && !(current is ResourceDictionary && !(value is ResourceDictionary)))
                {
                    SetValue(obj, target, value, false, child, context);
                    continue;
                }
                if (current == null && target.Clr?.GetSetMethod() != null && !target.PropertyType.IsAbstract && !target.PropertyType.IsInterface)
                {
                    current = Activator.CreateInstance(target.PropertyType);
                    target.Clr.SetValue(obj, current);
                }
                if (!IsCollection(current))
                    throw Error($"Cannot assign {value?.GetType().Name ?? "null"} to {name} ({target.PropertyType.Name})", child);
                AddToCollection(current, value, KeyOf(child), child);
            }
        }

        /// <summary>Sets a property from XAML text or a value; event names given as text are wired to the root's method.</summary>
        void SetMember(object obj, string name, Type attachedOwner, string text, IXmlLineInfo info, Context context)
        {
            var target = FindTarget(obj, name, attachedOwner);
            // Any value starting with '{' is read as markup. The '{}' escape that Xamarin.Forms
            // uses for literal text gives a markup with an empty name, and this ends in the
            // unsupported-extension error.
            bool isMarkup = text.StartsWith("{", StringComparison.Ordinal);

            if (target.PropertyType == null)
            {
                var evt = attachedOwner == null ? FindEvent(obj.GetType(), name) : null;
                if (evt != null && !isMarkup)
                {
                    WireEvent(obj, evt, text, info);
                    return;
                }
                throw Error($"No property, bindable property, or event found for '{name}' on {(attachedOwner ?? obj.GetType()).Name}", info);
            }

            if (isMarkup)
            {
                var markup = ParseMarkup(text, info as XObject, info);
                bool fromResource = markup.Name == "StaticResource";
                var evaluated = Evaluate(markup, context, info);
                SetValue(obj, target, evaluated, false, info, context, fromResource);
            }
            else
            {
                SetValue(obj, target, text, true, info, context);
            }
        }

        void SetValue(object obj, Target target, object value, bool isText, IXmlLineInfo info, Context context, bool fromResource = false)
        {
            var type = target.PropertyType;
            if (value is BindingBase binding && !typeof(BindingBase).IsAssignableFrom(type))
            {
                if (target.Bindable != null && obj is BindableObject bo)
                {
                    bo.SetBinding(target.Bindable, binding);
                    return;
                }
                throw Error($"Cannot assign a Binding to {target.Name}: it is not a bindable property of {obj.GetType().Name}", info);
            }

            object converted;
            if (isText)
                converted = ConvertText((string)value, type, info, context);
            else if (!ValueConversion.TryConvert(value, type, out converted))
            {
                if (fromResource && type == typeof(Style)) return; // as Xamarin.Forms: a resource of the wrong type for Style is ignored
                throw Error($"Cannot assign property \"{target.Name}\": property does not exist, or is not assignable, or mismatching type between value ({value?.GetType().Name}) and property ({type.Name})", info);
            }

            try
            {
                if (target.Bindable != null && obj is BindableObject bindable)
                    bindable.SetValue(target.Bindable, converted);
                else if (target.Clr != null && target.Clr.GetSetMethod() != null)
                    target.Clr.SetValue(obj, converted);
                else
                    throw Error($"Property {target.Name} of {obj.GetType().Name} is read-only", info);
            }
            catch (TargetInvocationException e)
            {
                throw Error($"Setting {target.Name} failed: {e.InnerException?.Message}", info, e.InnerException);
            }
        }

        void WireEvent(object obj, EventInfo evt, string handlerName, IXmlLineInfo info)
        {
            MethodInfo method = null;
            for (var t = _root.GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethod(handlerName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (method == null)
                throw Error($"No method {handlerName} found on type {_root.GetType().Name}", info);
            Delegate handler;
            try
            {
                handler = Delegate.CreateDelegate(evt.EventHandlerType, _root, method);
            }
            catch (ArgumentException e)
            {
                throw Error($"Method {handlerName} does not have the right signature for {evt.Name}", info, e);
            }
            evt.AddEventHandler(obj, handler);
        }

        object ConvertText(string text, Type type, IXmlLineInfo info, Context context)
        {
            if (type == typeof(Type)) return ResolveTypeName(text, info as XObject, info);
            if (type == typeof(BindableProperty)) return ResolveBindableProperty(text, info as XObject, info, context);
            // Text is converted by the fixed cases of ValueConversion. TypeConverter attributes on
            // the property or its type, which Xamarin.Forms uses, are not consulted.
            if (ValueConversion.TryConvert(text, type, out var result)) return result;
            throw Error($"Cannot convert \"{text}\" into {type.FullName}", info);
        }

        BindableProperty ResolveBindableProperty(string text, XObject xo, IXmlLineInfo info, Context context)
        {
            var name = text.Trim();
            // Only a plain name on the innermost Style's TargetType is resolved. Qualified names
            // such as "Label.TextColor" and trigger target types, which Xamarin.Forms accepts, end
            // in an error here.
            var owner = context.Stack.OfType<Style>().LastOrDefault()?.TargetType
                        ?? throw Error($"Cannot resolve property \"{text}\": no Style TargetType", info);
            return FindBindableProperty(owner, name)
                   ?? throw Error($"No BindableProperty {name} found on {owner.Name}", info);
        }
        #endregion

        #region Markup extensions
        Markup ParseMarkup(string text, XObject xo, IXmlLineInfo info)
        {
            int pos = 0;
            try
            {
                var m = ParseMarkupAt(text, ref pos, xo);
                return m;
            }
            catch (FormatException e)
            {
                throw Error($"Invalid markup extension \"{text}\": {e.Message}", info, e);
            }
        }

        static void SkipSpaces(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        Markup ParseMarkupAt(string s, ref int pos, XObject xo)
        {
            SkipSpaces(s, ref pos);
            if (pos >= s.Length || s[pos] != '{') throw new FormatException("expected '{'");
            pos++;
            SkipSpaces(s, ref pos);
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',') pos++;
            var markup = new Markup { Name = s.Substring(start, pos - start), Element = xo as XElement ?? xo?.Parent };
            SkipSpaces(s, ref pos);
            while (pos < s.Length && s[pos] != '}')
            {
                SkipSpaces(s, ref pos);
                string key = null;
                int eq = FindTopLevelEquals(s, pos);
                if (eq >= 0)
                {
                    key = s.Substring(pos, eq - pos).Trim();
                    pos = eq + 1;
                }
                SkipSpaces(s, ref pos);
                object value;
                if (pos < s.Length && s[pos] == '{')
                {
                    value = ParseMarkupAt(s, ref pos, xo);
                }
                else if (pos < s.Length && (s[pos] == '\'' || s[pos] == '"'))
                {
                    var quote = s[pos++];
                    var sb = new StringBuilder();
                    while (pos < s.Length && s[pos] != quote)
                        sb.Append(s[pos++]);
                    if (pos >= s.Length) throw new FormatException("unterminated quote");
                    pos++;
                    value = sb.ToString();
                }
                else
                {
                    var sb = new StringBuilder();
                    while (pos < s.Length && s[pos] != ',' && s[pos] != '}')
                        sb.Append(s[pos++]);
                    value = sb.ToString().Trim();
                }
                markup.Args.Add(new KeyValuePair<string, object>(key, value));
                SkipSpaces(s, ref pos);
                if (pos < s.Length && s[pos] == ',') pos++;
            }
            if (pos >= s.Length) throw new FormatException("expected '}'");
            pos++;
            return markup;
        }

        static int FindTopLevelEquals(string s, int pos)
        {
            for (int i = pos; i < s.Length; i++)
            {
                var c = s[i];
                if (c == '=') return i;
                if (c == ',' || c == '}' || c == '{' || c == '\'' || c == '"') return -1;
            }
            return -1;
        }

        static string LocalMarkupName(string name)
        {
            var colon = name.IndexOf(':');
            return colon >= 0 ? name.Substring(colon + 1) : name;
        }

        object Evaluate(Markup m, Context context, IXmlLineInfo info)
        {
            string Positional() => m.Args.FirstOrDefault(a => a.Key == null).Value as string;
            object Eval(object v) => v is Markup inner ? Evaluate(inner, context, info) : v;

            // Only Null, Binding, StaticResource, Reference and Static are known here.
            // DynamicResource, x:Type, TemplateBinding, OnPlatform, OnIdiom and custom markup
            // extensions, which Xamarin.Forms supports, throw. Any prefix is dropped first, so
            // {x:Binding} is taken as Binding.
            switch (LocalMarkupName(m.Name))
            {
                case "Null":
                    return null;
                case "Binding":
                {
                    var binding = new Binding();
                    foreach (var arg in m.Args)
                    {
                        var value = Eval(arg.Value);
                        switch (arg.Key)
                        {
                            case null:
                            case "Path": binding.Path = ((string)value)?.Trim() ?? "."; break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), ((string)value).Trim(), true); break;
                            case "Converter":
                                binding.Converter = value as IValueConverter
                                    ?? throw Error($"Converter {value} is not an IValueConverter", info);
                                break;
                            case "StringFormat": binding.StringFormat = (string)value; break;
                            case "Source": binding.Source = value; break;
                            // ConverterParameter, FallbackValue, TargetNullValue and
                            // UpdateSourceEventName, which the Binding extension of Xamarin.Forms
                            // accepts, throw here.
                            default: throw Error($"Unknown Binding property {arg.Key}", info);
                        }
                    }
                    return binding;
                }
                case "StaticResource":
                {
                    var key = Positional()?.Trim();
                    return LookupResource(key, context, info);
                }
                case "Reference":
                {
                    var name = Positional()?.Trim();
                    return context.Scope.FindByName(name) ?? throw Error($"Can not find the object referenced by `{name}`", info);
                }
                case "Static":
                {
                    var member = Positional()?.Trim();
                    return ResolveStatic(member, m.Element, info);
                }
                default:
                    throw Error($"Markup extension {m.Name} is not supported", info);
            }
        }

        object LookupResource(string key, Context context, IXmlLineInfo info)
        {
            if (key == null) throw Error("StaticResource without a key", info);
            for (int i = context.Stack.Count - 1; i >= 0; i--)
            {
                var o = context.Stack[i];
                var rd = o as ResourceDictionary ?? (o as VisualElement)?.ResourcesIfAny ?? (o as Application)?.ResourcesIfAny;
                if (rd != null && rd.TryGetValue(key, out var v)) return v;
            }
            var app = Application.Current?.ResourcesIfAny;
            if (app != null && app.TryGetValue(key, out var appValue)) return appValue;
            throw Error($"StaticResource not found for key {key}", info);
        }

        object ResolveStatic(string member, XObject xo, IXmlLineInfo info)
        {
            if (string.IsNullOrEmpty(member)) throw Error("x:Static without a member", info);
            var dot = member.LastIndexOf('.');
            if (dot <= 0) throw Error($"x:Static {member}: expected Type.Member", info);
            var type = ResolveTypeName(member.Substring(0, dot), xo, info);
            var name = member.Substring(dot + 1);
            var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            // Only fields are read here. Static properties, which x:Static in Xamarin.Forms also
            // returns, end in the no-static-member error.
            var f = type.GetField(name, flags);
            if (f != null) return f.GetValue(null);
            throw Error($"x:Static: no static member {name} on {type.FullName}", info);
        }
        #endregion

        #region Types
        Type ResolveTypeName(string qualified, XObject xo, IXmlLineInfo info)
        {
            qualified = qualified.Trim();
            var element = xo as XElement ?? xo?.Parent;
            XNamespace ns;
            string local;
            var colon = qualified.IndexOf(':');
            if (colon >= 0)
            {
                var prefix = qualified.Substring(0, colon);
                local = qualified.Substring(colon + 1);
                ns = element?.GetNamespaceOfPrefix(prefix) ?? throw Error($"Undeclared xmlns prefix {prefix}", info);
            }
            else
            {
                local = qualified;
                ns = element?.GetDefaultNamespace() ?? XNamespace.Get(FormsNs);
            }
            return ResolveType(ns + local, info);
        }

        Type ResolveType(XName name, IXmlLineInfo info)
        {
            var ns = name.NamespaceName;
            var local = name.LocalName;
            var type = TypeCache.GetOrAdd((ns, local), key => FindType(key.Item1, key.Item2));
            if (type == null)
            {
                TypeCache.TryRemove((ns, local), out _);
                throw Error($"Type {local} not found in xmlns {ns}", info);
            }
            return type;
        }

        static Type FindType(string ns, string local)
        {
            if (ns == FormsNs)
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + local);
            // Only the Forms namespace and clr-namespace: URIs map to types here. Elements in the
            // x: namespace, such as x:String, x:Int32 or x:Array, which Xamarin.Forms accepts,
            // find no type and fail in ResolveType.
            string clrNs, asmName = null;
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                clrNs = parts[0].Trim();
                foreach (var part in parts.Skip(1))
                {
                    var kv = part.Split('=');
                    if (kv.Length == 2 && kv[0].Trim() == "assembly") asmName = kv[1].Trim();
                }
            }
            else
                return null;

            var fullName = clrNs + "." + local;
            if (!string.IsNullOrEmpty(asmName))
            {
                try
                {
                    var found = Assembly.Load(new AssemblyName(asmName)).GetType(fullName);
                    if (found != null) return found;
                }
                catch (Exception) { }
            }
            foreach (var asm in LoadedAssemblies.All())
            {
                Type found;
                try { found = asm.GetType(fullName); }
                catch { continue; }
                if (found != null) return found;
            }
            return null;
        }
        #endregion
    }
}
