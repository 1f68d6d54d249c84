/*
 * Shows a sort popup. The constructor builds a PopupOrdenViewModel from the sort options and
 * record count, binds the page to it, and passes its EvSalida event on to this page's subscribers
 * as EvSalidaOrden. A tap gesture on the direction button flips the view model's
 * SentidoOrdenamiento flag and swaps the switch icon to match.
 */
using Microcharts;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using StoreExecution.Models;
using StoreExecution.ViewModels;
using StoreExecution.Views.UserControls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupOrdenPage : ContentPage, INotifyPropertyChanged
    {
        PopupOrdenViewModel vm;

        public event EventHandler EvSalidaOrden;

        public PopupOrdenPage(List<string> _OpcionesOrdenamiento, int cantidadRegistros)
        {
            InitializeComponent();
            try
            {
                // If the view model cannot be built, the message is written to the console and the
                // exception is rethrown, so no page is returned without a binding context.
                vm = new PopupOrdenViewModel(Navigation, _OpcionesOrdenamiento, cantidadRegistros);
                vm.EvSalida += Contexto_evSalida;
                this.BindingContext = vm;

            }catch(Exception ex)
            {
                Console.Write(ex.Message);
                throw;
            }
            var gesture = new TapGestureRecognizer();
            gesture.Tapped += Objgesture_Tapped;
            BtnToggleSEntido.GestureRecognizers.Add(gesture);
            // The first icon is the one the tap handler pairs with SentidoOrdenamiento being true.
            vm.ImagenBtnSentido = "icono_SwitchPrendido.png";

        }

        public void Objgesture_Tapped(object sender, EventArgs e)
        {
            if (vm.SentidoOrdenamiento == true) { 
                vm.ImagenBtnSentido = "icono_SwitchApagado.png";
                vm.SentidoOrdenamiento =false;
            }

            else if (vm.SentidoOrdenamiento == false) {
                vm.ImagenBtnSentido = "icono_SwitchPrendido.png";
                vm.SentidoOrdenamiento =true;

            }

        }

        void Contexto_evSalida(object sender, EventArgs e)
        {
            // Exceptions thrown by subscribers are written to the console and swallowed, so they
            // never reach the code in the view model that raised EvSalida.
            try { EvSalidaOrden?.Invoke(this, EventArgs.Empty); } catch (Exception ex) { Console.Write(ex.Message); };
        }

    }
}
