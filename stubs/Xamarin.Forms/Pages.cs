// Stand-in for Xamarin.Forms: pages (Page, ContentPage, NavigationPage, MasterDetailPage, TabbedPage) and INavigation, with Appearing/Disappearing as the platform sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Declares fewer members than Xamarin.Forms' INavigation, which also has NavigationStack,
    /// InsertPageBefore, RemovePage, PopToRootAsync and overloads of push and pop that take
    /// animated.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        Task<Page> PopAsync();
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PushAsync(Page page);
        Task PushModalAsync(Page page);
    }

    /// <summary>The Navigation of an element: resolved when called, so it can be taken before the page is in a NavigationPage.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;

        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage FindNavigationPage()
        {
            for (var e = _owner; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            return null;
        }

        NavigationPage RequireNavigationPage(string operation)
            => FindNavigationPage() ?? throw new InvalidOperationException(operation + " is not supported globally on Android, please use a NavigationPage.");

        Application App => _owner.FindApplication() ?? Application.Current
            ?? throw new InvalidOperationException("There is no Application for modal navigation.");

        bool IsDetached => _owner.FindApplication() == null;

        public IReadOnlyList<Page> ModalStack => App.ModalStack;

        public Task<Page> PopAsync()
        {
            var np = FindNavigationPage();
            if (np == null && IsDetached) return Task.FromResult<Page>(null);
            return (np ?? RequireNavigationPage("PopAsync")).PopAsync();
        }

        public Task PushAsync(Page page) => RequireNavigationPage("PushAsync").PushAsync(page);

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());

        public Task PushModalAsync(Page page)
        {
            App.PushModal(page);
            return Task.CompletedTask;
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(FileImageSource), typeof(Page), default(FileImageSource));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page), default(Thickness));

        readonly ElementCollection<ToolbarItem> _toolbarItems;
        bool _hasAppeared;

        public Page()
        {
            _toolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public FileImageSource Icon { get => (FileImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbarItems;

        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }

        /// <summary>The inner page shown with this one (NavigationPage: CurrentPage, MasterDetailPage: Detail, TabbedPage: CurrentPage).</summary>
        internal virtual Page VisibleChild => null;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_toolbarItems);

        /// <summary>
        /// Only OnAppearing runs here, because this stub has no Appearing event; Xamarin.Forms
        /// raises Appearing after OnAppearing.
        /// </summary>
        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            OnAppearing();
            VisibleChild?.SendAppearing();
        }

        /// <summary>
        /// Raises Disappearing without calling an OnDisappearing override, which this stub does not
        /// declare; Xamarin.Forms calls OnDisappearing before the event.
        /// </summary>
        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            _hasAppeared = false;
            VisibleChild?.SendDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The hardware back button; true when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual bool OnBackButtonPressed()
        {
            // A modal page closes itself.
            if (!(Parent is Application application) || ReferenceEquals(this, application.MainPage)) return false;
            if (application.ModalStack.Count > 0 && ReferenceEquals(application.ModalStack[application.ModalStack.Count - 1], this))
            {
                application.PopModal();
                return true;
            }
            return false;
        }

        /// <summary>Replaces the visible child page, sending Disappearing/Appearing when this page is shown.</summary>
        internal void SwapVisible(Page oldPage, Page newPage)
        {
            if (ReferenceEquals(oldPage, newPage)) return;
            if (_hasAppeared) oldPage?.SendDisappearing();
            if (_hasAppeared) newPage?.SendAppearing();
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((Element)b).ReplaceChild((Element)o, (Element)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> LogicalChildren
            => Content == null ? base.LogicalChildren : base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage(Page root)
        {
            if (root == null) throw new ArgumentNullException(nameof(root));
            _stack.Add(root);
            AdoptChild(root);
        }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public Page CurrentPage { get { lock (_stack) return _stack.LastOrDefault(); } }
        public int StackDepth { get { lock (_stack) return _stack.Count; } }

        internal IReadOnlyList<Page> Stack { get { lock (_stack) return _stack.ToList(); } }

        internal override Page VisibleChild => CurrentPage;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Stack);

        /// <summary>
        /// Finishes the push before returning and gives a completed task, with no animation and no
        /// Pushed event. In Xamarin.Forms the task completes after the platform has shown the page.
        /// </summary>
        public Task PushAsync(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            Page old;
            lock (_stack)
            {
                if (_stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack");
                old = _stack.LastOrDefault();
                _stack.Add(page);
            }
            AdoptChild(page);
            SwapVisible(old, page);
            OnPropertyChanged(nameof(CurrentPage));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null at once when only the root is left. Otherwise it removes the page
        /// synchronously, without the Popped event that Xamarin.Forms raises.
        /// </summary>
        public Task<Page> PopAsync()
        {
            Page popped, now;
            lock (_stack)
            {
                if (_stack.Count <= 1) return Task.FromResult<Page>(null);
                popped = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
                now = _stack[_stack.Count - 1];
            }
            SwapVisible(popped, now);
            ReleaseChild(popped);
            OnPropertyChanged(nameof(CurrentPage));
            return Task.FromResult(popped);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (StackDepth > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create("IsPresented", typeof(bool), typeof(MasterDetailPage), false);
        public static readonly BindableProperty MasterBehaviorProperty = BindableProperty.Create("MasterBehavior", typeof(MasterBehavior), typeof(MasterDetailPage), MasterBehavior.Default);

        Page _master;
        Page _detail;

        public Page Master
        {
            get => _master;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (ReferenceEquals(_master, value)) return;
                ReplaceChild(_master, value);
                _master = value;
                OnPropertyChanged();
            }
        }

        public Page Detail
        {
            get => _detail;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (ReferenceEquals(_detail, value)) return;
                var old = _detail;
                _detail = value;
                AdoptChild(value);
                // Android's renderer shows a replaced detail after the current work of the main thread (it posts it).
                var hilo = System.Threading.SynchronizationContext.Current;
                if (old != null && hilo != null)
                    hilo.Post(_ => SwapVisible(old, value), null);
                else
                    SwapVisible(old, value);
                ReleaseChild(old);
                OnPropertyChanged();
            }
        }

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public MasterBehavior MasterBehavior { get => (MasterBehavior)GetValue(MasterBehaviorProperty); set => SetValue(MasterBehaviorProperty, value); }

        internal override Page VisibleChild => _detail;

        internal override IEnumerable<Element> LogicalChildren
            => base.LogicalChildren.Concat(new Element[] { _master, _detail }.Where(p => p != null));

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
                return true;
            }
            if (_detail?.SendBackButtonPressed() == true) return true;
            return base.OnBackButtonPressed();
        }
    }

    public class TabbedPage : Page
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(TabbedPage), Color.Default);

        readonly ElementCollection<Page> _children;
        Page _current;

        public TabbedPage()
        {
            _children = new ElementCollection<Page>(this, added: p => { if (_current == null) CurrentPage = p; });
        }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public IList<Page> Children => _children;

        public Page CurrentPage
        {
            get => _current;
            set
            {
                if (ReferenceEquals(_current, value)) return;
                if (value != null && !_children.Contains(value)) throw new ArgumentException("Page is not a child of this TabbedPage");
                var old = _current;
                _current = value;
                SwapVisible(old, value);
                OnPropertyChanged();
            }
        }

        internal override Page VisibleChild => _current;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_children);

        protected override bool OnBackButtonPressed()
        {
            if (_current?.SendBackButtonPressed() == true) return true;
            return base.OnBackButtonPressed();
        }
    }
}
