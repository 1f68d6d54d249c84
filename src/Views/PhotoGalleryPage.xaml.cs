/*
 * Xamarin.Forms page that makes its own PhotoGalleryViewModel its binding context and forces a
 * garbage collection each time the page disappears.
 */
using System;
using StoreExecution.Models;
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoGalleryPage : ContentPage
    {
        PhotoGalleryViewModel vm;
        public PhotoGalleryPage()
        {
            InitializeComponent();
            // Each page instance gets a new view model, so gallery state is not shared between
            // instances.
            this.vm = new PhotoGalleryViewModel();
            BindingContext = vm;
            this.Disappearing += PhotoGalleryPage_Disappearing;
        }

        void PhotoGalleryPage_Disappearing(object sender, EventArgs e)
        {
            // Disappearing also fires when another page is pushed on top, so this runs then too,
            // not only when the page is closed.
            GC.Collect();
        }
    }
}
