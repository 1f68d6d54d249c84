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

        public static implicit operator ImageSource(string source)
            => source == null ? null
               : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create("File", typeof(string), typeof(FileImageSource), default(string));

        public string File
        {
            get => (string)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
    }
    #endregion

    #region Command
    public class Command : ICommand
    {
        readonly Action<object> _execute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always true here, and CanExecuteChanged is never raised. Xamarin.Forms' Command also
        /// takes a canExecute function and has ChangeCanExecute, both absent here.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// Xamarin.Forms runs execute only when the parameter is valid for T and skips it
        /// otherwise. This stub instead passes every parameter through ValueConversion.Convert.
        /// </summary>
        public Command(Action<T> execute) : base(o => execute(Cast(o)))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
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

        public Func<object> LoadTemplate { get; }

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

        /// <summary>
        /// Fixed to Android in this stub; Xamarin.Forms reports the platform the app is running on.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static double GetNamedSize(NamedSize size)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }
    }
    #endregion

    #region DependencyService
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    /// <summary>Finds implementations registered with [assembly: Dependency(typeof(X))] in the loaded assemblies.</summary>
    public static class DependencyService
    {
        static readonly object Gate = new object();
        static readonly List<Type> Registered = new List<Type>();
        static readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        /// <summary>
        /// No Register methods or DependencyFetchTarget argument exist here, so each call gives the
        /// one shared instance; Xamarin.Forms can also return a new instance per call.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (Gate)
            {
                if (Singletons.TryGetValue(typeof(T), out var single))
                    return (T)single;
                var impl = FindImplementation(typeof(T));
                if (impl == null) return null;
                if (!Singletons.TryGetValue(impl, out var instance))
                {
                    instance = Activator.CreateInstance(impl, true);
                    Singletons[impl] = instance;
                }
                Singletons[typeof(T)] = instance;
                return (T)instance;
            }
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
