/*
 * Supplies a modal popup with the point-of-sale record and its alerts, both read from the local
 * database. The constructor keeps the navigation it is given, wires the cancel command and loads
 * the data at once, so the bindings have values before the page appears.
 */
using System;
using System.Windows.Input;
using StoreExecution.Models;
using StoreExecution.Servicios;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Linq;

namespace StoreExecution.ViewModels
{
    public class PopupAlertasViewModel : BaseViewModel
    {
        private TB_StoreCheck_PDVInfo pdvInfo;
        public ICommand CancelPopupCommand { private set; get; }
        public INavigation Navigation { set; get; }
        private ObservableCollection<TB_StoreCheck_Alertas> _listaAlertas
            = new ObservableCollection<TB_StoreCheck_Alertas>();
        public ObservableCollection<TB_StoreCheck_Alertas> ListaAlertas
        {
            get
            {
                return _listaAlertas;
            }

            set
            {
                _listaAlertas = value;
                OnPropertyChanged("ListaAlertas");
            }
        }
        public TB_StoreCheck_PDVInfo PDVInfo
        {
            get
            {
                return pdvInfo;
            }
            set
            {
                pdvInfo = value;
                OnPropertyChanged("PDVInfo");
            }
        }

        public PopupAlertasViewModel(INavigation navigation, string _interviewid)
        {
            Navigation = navigation;
            this.CancelPopupCommand = new Command(MT_CancelarPopupCommand);
            this.MT_ConsultaAlertas();
        }
        void MT_CancelarPopupCommand(object obj)
        {
            try
            {
                // The pop is started without being awaited, with animation on, so the catch sees
                // only errors thrown before the returned task.
                this.Navigation.PopModalAsync(true);
            }
            catch(Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
        private void MT_ConsultaAlertas()
        {
            try
            {
                // FirstOrDefault leaves PDVInfo null when the table is empty.
                PDVInfo = App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().FirstOrDefault();
                var _lstAlertas = App.DbUtiles.GetTB_StoreCheck_AlertasAll();
                // A null or empty result still produces an empty collection, so ListaAlertas is
                // never null after a successful load.
                if (_lstAlertas?.Count > 0)
                {
                    ListaAlertas = new ObservableCollection<TB_StoreCheck_Alertas>(_lstAlertas);
                } else
                {
                    ListaAlertas = new ObservableCollection<TB_StoreCheck_Alertas>();
                }
                
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
