// Stand-in for Xamarin.Forms: Element (the tree with inherited BindingContext), name scopes and FindByName.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;
        internal NameScope NameScope;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                // The setter only stores the parent and passes on its BindingContext, or null when
                // the parent is null. Unlike Xamarin.Forms, it calls no OnParentSet hook, raises
                // no PropertyChanging and does nothing with the parent's resources.
                if (ReferenceEquals(_parent, value)) return;
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                OnPropertyChanged(nameof(Parent));
            }
        }

        /// <summary>The children that get this element's BindingContext and have it as Parent.</summary>
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext;
            foreach (var child in LogicalChildren.ToArray())
                if (child != null) SetInheritedBindingContext(child, context);
            base.OnBindingContextChanged();
        }

        internal void AdoptChild(Element child)
        {
            if (child == null) return;
            child.Parent = this;
            SetInheritedBindingContext(child, BindingContext);
        }

        internal void ReplaceChild(Element oldChild, Element newChild)
        {
            ReleaseChild(oldChild);
            AdoptChild(newChild);
        }

        internal void ReleaseChild(Element child)
        {
            if (child != null && ReferenceEquals(child.Parent, this)) child.Parent = null;
        }

        /// <summary>The nearest element (itself or an ancestor) that has a name scope, with that scope.</summary>
        internal NameScope FindNameScope()
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope;
            return null;
        }

        internal Application FindApplication()
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is Application app) return app;
            return null;
        }
    }

    /// <summary>Names registered by the XAML loader; a DataTemplate's content has its own scope whose parent is the outer one.</summary>
    internal sealed class NameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public NameScope(NameScope parent = null) { Parent = parent; }

        public NameScope Parent { get; }

        public void Register(string name, object value)
        {
            if (_names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = value;
        }

        public object FindByName(string name)
        {
            for (var s = this; s != null; s = s.Parent)
                if (s._names.TryGetValue(name, out var v)) return v;
            return null;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            var scope = element.FindNameScope();
            if (scope == null) throw new InvalidOperationException("this element is not in a namescope");
            return (T)scope.FindByName(name);
        }
    }

    /// <summary>A list of child elements that become children of their owner when added and stop being so when removed.</summary>
    internal class ElementCollection<T> : ObservableCollection<T> where T : class
    {
        readonly Element _owner;
        readonly Action<T> _added;

        public ElementCollection(Element owner, Action<T> added = null)
        {
            _owner = owner;
            _added = added;
        }

        protected override void InsertItem(int index, T item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            base.InsertItem(index, item);
            _owner.AdoptChild(item as Element);
            _added?.Invoke(item);
        }

        protected override void ClearItems()
        {
            var olds = this.ToList();
            base.ClearItems();
            foreach (var old in olds)
                _owner.ReleaseChild(old as Element);
        }
    }
}
