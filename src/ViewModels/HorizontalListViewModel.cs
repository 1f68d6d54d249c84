/*
 * A Grid that renders a bound item collection through a StackLayout, creating one view per item
 * from ItemTemplate. Changes to orientation or items rebuild or refill the stack through
 * PintarStack and SetItems. Each item view and all of its nested children get the same tap
 * recognizer. A single tap opens the item's history page, and a second tap within 300 ms instead
 * opens a traffic-light popup. The selection state of ISelectable items is kept in step with
 * SelectedItem, and SelectedItemChanged is raised after every change.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using StoreExecution.Servicios;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;

namespace StoreExecution.ViewModels
{
    public class HorizontalListViewModel : Grid
    {
        /// <summary>
        /// Two-way by default; its change callback routes binding-driven updates through the CLR
        /// setter, so the stack gets rebuilt.
        /// </summary>
        public static readonly BindableProperty ListOrientationProperty =
           BindableProperty.Create("ListOrientation", typeof(StackOrientation), typeof(HorizontalListViewModel), defaultValue: StackOrientation.Vertical, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ListOrientationSourceChanged);
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(HorizontalListViewModel), default(ICommand), BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable<object>), typeof(HorizontalListViewModel), default(IEnumerable<object>), BindingMode.TwoWay, null, ItemsSourceChanged, null, null, null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create("SelectedItem", typeof(object), typeof(HorizontalListViewModel), default(object), BindingMode.TwoWay, null, OnSelectedItemChanged, null, null, null);


        public static readonly BindableProperty ItemTemplateProperty =
                BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(HorizontalListViewModel), default(DataTemplate));

        protected readonly ICommand SelectedCommand;

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Tap counter shared by every item's gesture, not kept per item. CrearTappGesture uses it
        /// to tell single from double taps and resets it to zero after each decision.
        /// </summary>
        private int _numTap = 0;

        public StackOrientation ListOrientation
        {
            get { return (StackOrientation)GetValue(ListOrientationProperty); }
            // Rebuilds the stack, because an existing StackLayout's orientation is applied only
            // when it is created here.
            set { SetValue(ListOrientationProperty, value); PintarStack(); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Replaced, not reused, whenever PintarStack runs. Code that holds this reference must
        /// read it again after orientation changes.
        /// </summary>
        protected StackLayout ItemsStackLayout = new StackLayout();

        public HorizontalListViewModel()
        {
            MinimumHeightRequest = 40;

            SelectedCommand = new Command<object>(item =>
            {
                MostrarHistoria(item);
            });

            // Builds the initial empty stack. ItemsSource is still null here, so SetItems only
            // clears it.
            PintarStack();
        }

        /// <summary>
        /// Loads the traffic-light data for the tapped item's name first. The popup is pushed only
        /// when that load reports success through CargoSemaforo.
        /// </summary>
        private async Task MostrarSemaforo(object sender, EventArgs e)
        {
            if (sender is CategoryItems)
            {
                var ItemTile = "";
                if (sender != null)
                {
                    ItemTile = ((CategoryItems)sender).ItemName;
                }
                else
                {
                    DNUtils.Mensaje("Tile NUlo");
                }
                var animationPopup = new PopupSemaforoPage();
                await animationPopup.Mt_consultarSemaforo(ItemTile);
                var animation = new ScaleAnimation
                {
                    PositionIn = MoveAnimationOptions.Top,
                    PositionOut = MoveAnimationOptions.Bottom,
                    ScaleIn = 1.2,
                    ScaleOut = 0.8,
                    DurationIn = 200,
                    DurationOut = 80,
                    EasingIn = Easing.BounceIn,
                    EasingOut = Easing.CubicOut,
                    HasBackgroundAnimation = true
                };

                if (animationPopup.CargoSemaforo)
                {
                    animationPopup.Animation = animation;
                    await PopupNavigation.Instance.PushAsync(animationPopup);
                }
            }
        }

        private async void MostrarHistoria(object item)
        {

            // Navigation happens only for CategoryItems whose VerDetalle is set; other items
            // ignore single taps. The id is passed as text.
            if (item is CategoryItems && (item as CategoryItems).VerDetalle)
            {
                await Navigation.PushAsync(new HistoryPage((item as CategoryItems).Id.ToString()));
            }
        }

        static void ListOrientationSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as HorizontalListViewModel).ListOrientation = (StackOrientation)newValue;
        }

        void PintarStack()
        {
            // Removes the old stack before creating a new one, so the grid never holds two item
            // stacks.
            Children.Remove(ItemsStackLayout);
            ItemsStackLayout = new StackLayout()
            {
                Orientation = ListOrientation,
                Padding = this.Padding,
                Spacing =3,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            Children.Add(ItemsStackLayout);
            SetItems(ItemsSource);
            UpdateChildrenLayout();
        }

        static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as HorizontalListViewModel).SetItems(newValue);
        }

        /// <summary>
        /// Reads the ItemsSource property rather than its argument; by the time the change callback
        /// runs, the property already holds the new value.
        /// </summary>
        protected virtual void SetItems(object newValue)
        {
            ItemsStackLayout.Children.Clear();

            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            { 
                    ItemsStackLayout.Children.Add(GetItemView(item));
            }

            // Restores the selection from the data: the first ISelectable already flagged
            // IsSelected, or null when none is.
            SelectedItem = ItemsSource.OfType<ISelectable>().FirstOrDefault(x => x.IsSelected);
        }

        protected virtual View GetItemView(object item)
        {
            var view = ItemTemplate.CreateContent() as View;

            if (view == null)
                return null;

            view.BindingContext = item;
            var tappedGesture = CrearTappGesture(item);
            // Attached after BindingContext is set. The recognizer captures the item itself, so
            // taps act on that item whatever the binding later becomes.
            AddGesture(view, tappedGesture);


            return view;
        }

        TapGestureRecognizer CrearTappGesture(object item)
        {
            return new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // First tap: the counter becomes 1 and this handler waits. A second tap inside
                    // the wait makes it 2 and returns at once, leaving the decision to the first
                    // handler.
                    _numTap++;
                    if (_numTap == 2)
                    {
                        return;
                    }
                    await Task.Delay(300); // Cantidad de milisegundos de espera

                    // Example: taps at 0 ms and 150 ms leave the counter at 2 when the 300 ms wait
                    // ends, so the popup opens. A lone tap leaves it at 1, so the history page
                    // opens.
                    if (_numTap == 2)
                    {
                        await MostrarSemaforo(item, null);
                    }
                    else if (_numTap == 1)
                    {
                        MostrarHistoria(item);
                    }
                    // Reset only after the waiting handler decides, so the next pair of taps
                    // starts counting from zero.
                    _numTap = 0;


                }),
                NumberOfTapsRequired = 1
            };
        }

        /// <summary>
        /// Recurses through nested layouts so that a tap on any child view, not only the root,
        /// reaches the same command. It covers only the children that exist at this moment.
        /// </summary>
        protected void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);

            if (!(view is Layout<View> layout))
                return;

            if (layout == null)
                return;

            foreach (View child in layout.Children)
                AddGesture(child, gesture);
        }

        protected virtual void SetSelected(ISelectable selectable)
        {
            selectable.IsSelected = true;
        }

        /// <summary>
        /// Each ISelectable item stays selected only if it is the given item and that item is
        /// itself flagged IsSelected. Example: passing an item whose IsSelected is false clears all
        /// selections.
        /// </summary>
        protected virtual void SetSelectedItem(ISelectable selectedItem)
        {
            foreach (var item in ItemsSource.OfType<ISelectable>())
                item.IsSelected = selectedItem != null && item == selectedItem && selectedItem.IsSelected;

            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listview = (HorizontalListViewModel)bindable;

            if (newValue == oldValue)
                return;

            // When SelectedItem becomes null, the previously selected item is passed instead, so
            // the flags are recomputed from it.
            var selectable = (newValue as ISelectable) ?? oldValue as ISelectable;
            listview.SetSelectedItem(selectable);
        }
    }
}
