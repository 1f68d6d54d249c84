/*
 * Supplies the breadcrumb bar's bindable text, colours and notification state for one screen, each
 * setter raising a change notification so bound views refresh. MT_RefrescarBreadCrumb pulls the
 * stored breadcrumb record for a screen name and fills the path, point-of-sale count and
 * last-update date and time. When that record is more than a day old, it turns the time red and
 * raises ActualizarData through Refrescar. The event fires only when the stored timestamp differs
 * from the one seen on the previous call.
 */
using StoreExecution.Servicios;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class BreadCrumbUserControlViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised by Refrescar; the boolean loading flag travels in the sender slot and the event
        /// args are always null.
        /// </summary>
        public event EventHandler ActualizarData;

        private string pdvcant;
        public string PDVCant
        {
            get => pdvcant;
            set
            {
                pdvcant = value;
                OnPropertyChanged("PDVCant");
            }
        }

        private bool isVisiblepdvcant;
        public bool IsVisiblePDVCant
        {
            get => isVisiblepdvcant;
            set
            {
                isVisiblepdvcant = value;
                OnPropertyChanged("IsVisiblePDVCant");
            }
        }

        private string lastupdate;
        public string LastUpdate
        {
            get => lastupdate;
            set
            {
                lastupdate = value;
                OnPropertyChanged("LastUpdate");
            }
        }

        private string lastuptime;
        public string LastUpTime
        {
            get => lastuptime;
            set
            {
                lastuptime = value;
                OnPropertyChanged("LastUpTime");
            }
        }

        private string breadcrumbs;
        public string BreadCrumbs
        {
            get => breadcrumbs;
            set
            {
                breadcrumbs = value;
                OnPropertyChanged("BreadCrumbs");
            }
        }

        private string colorlastuptime;

        public string ColorLastUpTime
        {
            get => colorlastuptime;
            set
            {
                colorlastuptime = value;
                OnPropertyChanged("ColorLastUpTime");
            }
        }
        public DateTime FechaActualizacion { get; set; }
        public bool Segundario { get; set; }

        private bool verNotificaciones;
        public bool VerNotificaciones
        {
            get => verNotificaciones;
            set
            {
                verNotificaciones = value;
                OnPropertyChanged("VerNotificaciones");
            }
        }

        private int totalNotificacines;
        public int TotalNotificaciones
        {
            get => totalNotificacines;
            set
            {
                totalNotificacines = value;
                OnPropertyChanged("TotalNotificaciones");
            }
        }

        public BreadCrumbUserControlViewModel()
        {
            VerNotificaciones = false;
            // Plain colour names are kept as strings and handed to the view's binding as they are.
            ColorLastUpTime = "Black";
            // Seeds the last-seen timestamp, so the first stale record read will almost always
            // differ from it and trigger one refresh.
            FechaActualizacion = DateTime.Now;
        }

        /// <summary>
        /// Subscribers receive mostrarLoading boxed as the sender, so they must cast it back to
        /// bool.
        /// </summary>
        public void Refrescar(bool mostrarLoading = true)
        {
            ActualizarData?.Invoke(mostrarLoading, null);
        }
        public void MT_RefrescarBreadCrumb(string _Pantalla)
        {
            // Reset first, so a record that is now fresh clears a red colour left by an earlier
            // call.
            ColorLastUpTime = "Black";
            var resumPDVs = App.DbUtiles.GetTB_Breadcrumbs_x_Pantalla(_Pantalla);
            if (resumPDVs != null)
            {
                BreadCrumbs = resumPDVs.BreadCrumb;
                PDVCant = resumPDVs.CantPDVs.ToString().Trim();
                // Day plus abbreviated Spanish month, forced to capitals; the time below is
                // 24-hour.
                LastUpdate = resumPDVs.Fecha_Actualizacion.ToString("dd MMM", CultureInfo.GetCultureInfo("es-CO")).ToUpper();
                LastUpTime = resumPDVs.Fecha_Actualizacion.ToString("HH:mm");
            }
            // With no record for the screen, the earlier texts and timestamp stay untouched.
            if (resumPDVs == null)
                return;
            // Keep the previous timestamp before overwriting it; it decides whether a refresh is
            // needed below.
            DateTime fechaAnterior = this.FechaActualizacion;
            this.FechaActualizacion = resumPDVs.Fecha_Actualizacion;
            // Example: a record updated 30 hours ago is red. On the first call its timestamp
            // differs from the stored one, so Refrescar(false) fires. A repeat call with the same
            // record stays red but does not fire again.
            if ((DateTime.Now.Subtract(resumPDVs.Fecha_Actualizacion)).TotalHours > 24)
            {
                ColorLastUpTime = "Red";
                if (fechaAnterior != resumPDVs.Fecha_Actualizacion)
                    Refrescar(false);
            }
        }
    }
}
