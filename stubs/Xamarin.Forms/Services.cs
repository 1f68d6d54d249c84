// Stand-in for Xamarin.Forms: ImageSource, Command, DataTemplate, Device and DependencyService.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    #region ImageSource
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        public virtual bool IsEmpty => false;

        public static implicit operator ImageSource(string source)
            => source == null ? null
               : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);

        public static implicit operator ImageSource(Uri uri)
            => uri == null ? null : FromUri(uri);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create("File", typeof(string), typeof(FileImageSource), default(string));

        public string File
        {
            get => (string)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public override bool IsEmpty => string.IsNullOrEmpty(File);

        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public static implicit operator string(FileImageSource file) => file?.File;

        public override string ToString() => File ?? "";
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override bool IsEmpty => Stream == null;
        public override string ToString() => "stream";
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override bool IsEmpty => Uri == null;
        public override string ToString() => Uri?.ToString() ?? "";
    }
    #endregion

    #region Command
    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Cast(o)))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => canExecute(Cast(o)))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        static T Cast(object o) => (T)ValueConversion.Convert(o, typeof(T));
    }
    #endregion

    #region DataTemplate
    public class DataTemplate
    {
        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }

        public Func<object> LoadTemplate { get; set; }

        /// <summary>Builds a new copy of the template's content.</summary>
        public object CreateContent() => LoadTemplate();
    }
    #endregion

    #region Device
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";
        public const string GTK = "GTK";
        public const string Tizen = "Tizen";
        public const string WPF = "WPF";

        public static string RuntimePlatform => Android;

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 14;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }
    #endregion

    #region DependencyService
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    /// <summary>Finds implementations registered with [assembly: Dependency(typeof(X))] in the loaded assemblies, or with Register.</summary>
    public static class DependencyService
    {
        static readonly object Gate = new object();
        static readonly List<Type> Registered = new List<Type>();
        static readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Gate)
            {
                if (Singletons.TryGetValue(typeof(T), out var single) && fetchTarget == DependencyFetchTarget.GlobalInstance)
                    return (T)single;
                var impl = FindImplementation(typeof(T));
                if (impl == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                    return (T)Activator.CreateInstance(impl, true);
                if (!Singletons.TryGetValue(impl, out var instance))
                {
                    instance = Activator.CreateInstance(impl, true);
                    Singletons[impl] = instance;
                }
                Singletons[typeof(T)] = instance;
                return (T)instance;
            }
        }

        public static void Register<T>() where T : class
        {
            lock (Gate) if (!Registered.Contains(typeof(T))) Registered.Add(typeof(T));
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Gate)
            {
                Singletons.Remove(typeof(T));
                Registered.Remove(typeof(TImpl));
                Registered.Insert(0, typeof(TImpl));
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Gate) Singletons[typeof(T)] = instance;
        }

        static Type FindImplementation(Type service)
        {
            ScanAssemblies();
            return Registered.FirstOrDefault(t => service.IsAssignableFrom(t));
        }

        static void ScanAssemblies()
        {
            foreach (var asm in LoadedAssemblies.All())
            {
                if (!Scanned.Add(asm)) continue;
                IEnumerable<DependencyAttribute> attrs;
                try { attrs = asm.GetCustomAttributes<DependencyAttribute>().ToList(); }
                catch { continue; }
                foreach (var a in attrs)
                    if (a.Implementor != null && !Registered.Contains(a.Implementor)) Registered.Add(a.Implementor);
            }
        }
    }

    /// <summary>The assemblies of the app domain, after loading those that the loaded ones reference.</summary>
    internal static class LoadedAssemblies
    {
        static readonly ConcurrentDictionary<string, bool> Tried = new ConcurrentDictionary<string, bool>();

        public static Assembly[] All()
        {
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (queue.Count > 0)
            {
                var asm = queue.Dequeue();
                if (IsFramework(asm.GetName().Name)) continue;
                AssemblyName[] refs;
                try { refs = asm.GetReferencedAssemblies(); }
                catch { continue; }
                foreach (var r in refs)
                {
                    if (IsFramework(r.Name) || !Tried.TryAdd(r.FullName, true)) continue;
                    try { queue.Enqueue(Assembly.Load(r)); }
                    catch { }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        static bool IsFramework(string name)
            => name == null || name == "mscorlib" || name == "netstandard" || name.StartsWith("System", StringComparison.Ordinal)
               || name.StartsWith("Microsoft.", StringComparison.Ordinal);
    }
    #endregion
}
