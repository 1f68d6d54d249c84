/*
 * End-to-end tests of the store-check detail screen, driven through the Pasos, Entorno and
 * Telefono helpers against the shared test server. Each test opens the detail of interview 1012005
 * from the store list and keeps the view model that comes back. The tests then check the header
 * text, category tiles and items, the PDV row stored in the local database, the alerts popup and
 * the photo gallery. They also search by interview id, including ids that fail the length check or
 * that the server doesn't know. Every tap runs on the main thread and is followed by a wait for
 * the app's work, so each assertion sees a settled page. Later searches reload that same view
 * model in place.
 */
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using StoreExecution.Host;
using StoreExecution.Models;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    public class DetalleTests
    {
        /// <summary>The store check of Tienda La Esquina (1012005), opened from the store list.</summary>
        static async Task<StoreCheckViewModel> AbrirDetalle()
        {
            await Pasos.Abrir("Tiendas");
            await Pasos.Filtrar();
            await Entorno.Tocar("Tienda la esquina");
            // The type check fails early if the tap led anywhere else, before Pasos.Modelo reads
            // the page's view model.
            Assert.IsType<StoreCheckPage>(Telefono.PaginaActual());
            return Pasos.Modelo<StoreCheckViewModel>();
        }

        /// <summary>
        /// The search popup is opened from the filter icon, the id is typed and Buscar is tapped.
        /// Escribir gives null when the entry took the text, and it has no wait of its own because
        /// Buscar's tap waits for the reload.
        /// </summary>
        static async Task Buscar(string interviewId)
        {
            await Entorno.Tocar("IcoFiltro");
            Assert.Null(Telefono.Escribir("txtBuscar", interviewId));
            await Entorno.Tocar("Buscar");
        }

        /// <summary>A tap on a button or a tappable view of the page on top.</summary>
        static async Task TocarVista(View vista)
        {
            // A Button gets its Clicked event and also every TapGestureRecognizer it has, so a
            // button that also had a tap recognizer would fire twice.
            HiloPrincipal.Ejecutar(() =>
            {
                if (vista is Button boton)
                    boton.SendClicked();
                foreach (var toque in vista.GestureRecognizers.OfType<TapGestureRecognizer>())
                    toque.SendTapped(vista);
            });
            // The wait must report true, or the test fails here instead of asserting on a page
            // that is still changing.
            Assert.True(await Telefono.EsperarAsync());
        }

        /// <summary>
        /// The alerts button is found by its bound command rather than by its text. Single fails if
        /// no button, or more than one, on the current ContentPage uses HistoricoAlertasCommand.
        /// </summary>
        static Button BotonAlertas(StoreCheckViewModel vm) =>
            Pasos.Buscar<Button>(((ContentPage)Telefono.PaginaActual()).Content).Single(b => b.Command == vm.HistoricoAlertasCommand);

        /// <summary>
        /// Each item becomes "Variable|Item|Medicion", for example "Surtido|Gaseosa Cola 400
        /// ml|Agotado", joined by "; ". One string comparison then checks both the values and their
        /// order.
        /// </summary>
        static string Items(StoreCheckViewModel vm) =>
            string.Join("; ", vm.TBStoreCheck_Items.Select(i => $"{i.Variable}|{i.Item}|{i.Medicion}"));

        [Fact]
        public async Task DetalleDeLaTiendaNotasEItems()
        {
            var vm = await AbrirDetalle();
            Assert.Equal("Detalle de la Auditoria", Telefono.PaginaActual().Title);
            var pantalla = Telefono.Pantalla();
            Assert.Contains("PDV:Tienda La Esquina, InterviewId:1012005", pantalla);
            Assert.Contains("Enrejada | TIENDA | Medellín", pantalla);
            // The expected Total is the mean of the four categories: (62+54+76+72)/4 = 264/4 = 66.
            Assert.Equal(new[] { "Total=66", "Surtido=62", "Precio=54", "Exhibición=76", "Material pop=72" }, Pasos.Tiles(vm.Categories));
            Assert.Equal("Surtido|Gaseosa Cola 400 ml|Agotado; Surtido|Agua sin gas 600 ml|Presente; Surtido|Jugo de naranja 1 L|Presente; "
                + "Precio|Gaseosa Cola 400 ml|$ 2.800; Precio|Agua sin gas 600 ml|$ 2.300; Exhibición|Nevera de marca|1 frentes; "
                + "Exhibición|Góndola de bebidas|4 frentes; Material POP|Afiche de temporada|Visible; Material POP|Cenefa de precios|Visible", Items(vm));
            // Single requires exactly one stored PDV row, so the database holds only the interview
            // on screen.
            var pdv = App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().Single();
            Assert.Equal((1005L, "PDV-1005", 1012005L), (pdv.PdvId, pdv.PdvRefId, pdv.InterviewId));
            // string.Join formats the two coordinates with the current culture, so the expected
            // "6.2442" needs a culture whose decimal separator is a dot.
            Assert.Equal("B|Andrea Gil|Colombia|Andina|GEC 2|6.2442|-75.5812",
                string.Join("|", pdv.Cluster, pdv.Vendedor, pdv.Pais, pdv.Region, pdv.Gec, pdv.Latitude, pdv.Longitude));
            Assert.True(vm.Cargado);
            Assert.Equal(3, vm.CantAlertas);
        }

        [Fact]
        public async Task AlertasDeLaInterviewYDeLaBuscadaDespues()
        {
            var vm = await AbrirDetalle();
            // With CantAlertas at 3, the button is shown. The popup lists those same three alerts,
            // numbered 1 to 3 by OrdenId.
            Assert.True(BotonAlertas(vm).IsVisible);
            await TocarVista(BotonAlertas(vm));
            Assert.IsType<PopupAlertasPage>(Telefono.PaginaActual());
            var popup = Pasos.Modelo<PopupAlertasViewModel>();
            Assert.Equal("Tienda La Esquina", popup.PDVInfo.Nombre);
            Assert.Equal(1012005, popup.PDVInfo.InterviewId);
            Assert.Equal(new[] { "1 Producto agotado: Gaseosa Cola 400 ml", "2 Precio por encima del sugerido: Gaseosa Cola 400 ml",
                "3 Precio por encima del sugerido: Agua sin gas 600 ml" }, popup.ListaAlertas.Select(a => a.OrdenId + " " + a.Item));
            await Entorno.Tocar("Salir");
            Assert.IsType<StoreCheckPage>(Telefono.PaginaActual());

            // An interview without alerts hides the button; another one shows its own alerts.
            await Buscar("1012004");
            // Interview 1012004 has no alerts, so the same button on the reloaded page is hidden.
            Assert.False(BotonAlertas(vm).IsVisible);
            // The search reloads vm itself; no new view model is fetched, yet CantAlertas now
            // reads 2.
            await Buscar("1012006");
            Assert.Equal(2, vm.CantAlertas);
            await TocarVista(BotonAlertas(vm));
            popup = Pasos.Modelo<PopupAlertasViewModel>();
            Assert.Equal("Supermercado Laureles", popup.PDVInfo.Nombre);
            Assert.Equal(new[] { "1 Producto agotado: Agua sin gas 600 ml", "2 Material POP ausente: Afiche de temporada" },
                popup.ListaAlertas.Select(a => a.OrdenId + " " + a.Item));
            await Entorno.Tocar("Salir");
        }

        [Fact]
        public async Task GaleriaDeFotosConVistaPreviaYDeOtraInterview()
        {
            await AbrirDetalle();
            await Entorno.Tocar("Foto Galería");
            Assert.IsType<PhotoGalleryPage>(Telefono.PaginaActual());
            var galeria = Pasos.Modelo<PhotoGalleryViewModel>();
            // Thumbnails are compared by path only, because the server's host and port change on
            // every run.
            Assert.Equal(new[] { "/imagenes/miniaturas/1012005/1.png", "/imagenes/miniaturas/1012005/2.png" },
                galeria.PdvPhotos.Select(f => new System.Uri(f.PhotoUrlThumbnail).AbsolutePath));
            Assert.Equal("Fachada del punto de venta", galeria.PreviewImagen.PreviewImagenTxt);
            Assert.EndsWith("/imagenes/fotos/1012005/1.png", galeria.PreviewImagen.PreviewImagenUrl);

            // The first CachedImage is the preview. It is the same view object before and after
            // the tap, so the change of its Source shows that the binding follows PreviewImagen.
            var imagenes = Pasos.Buscar<CachedImage>(((ContentPage)Telefono.PaginaActual()).Content).ToList();
            var vista = imagenes[0];
            Assert.Equal(galeria.PreviewImagen.PreviewImagenUrl, ((UriImageSource)vista.Source).Uri.ToString());
            // Tapping the third image selects photo 2, "Nevera", and the preview URL switches to
            // that photo's full-size file.
            await TocarVista(imagenes[2]);
            Assert.Equal("Nevera", galeria.PreviewImagen.PreviewImagenTxt);
            Assert.EndsWith("/imagenes/fotos/1012005/2.png", ((UriImageSource)vista.Source).Uri.ToString());
            // The test goes back to the detail page so that the search icon is on the page on top
            // again.
            await Entorno.Tocar(Telefono.Atras);

            await Buscar("1012006");
            await Entorno.Tocar("Foto Galería");
            galeria = Pasos.Modelo<PhotoGalleryViewModel>();
            // The gallery opened after the search lists 1012006's three photos, in this order, all
            // from that interview's folder.
            Assert.Equal(new[] { "Fachada del punto de venta", "Nevera", "Góndola principal" }, galeria.PdvPhotos.Select(f => f.PhotoName));
            Assert.All(galeria.PdvPhotos, f => Assert.Contains("/imagenes/fotos/1012006/", f.PhotoUrl));
            await Entorno.Tocar(Telefono.Atras);
        }

        [Fact]
        public async Task BuscarPorInterviewIdRecargaElDetalleYValidaElNumero()
        {
            var vm = await AbrirDetalle();
            await Buscar("1012006");
            // A successful search closes its popup.
            Assert.False(vm.PopupBuscarVisible);
            var pantalla = Telefono.Pantalla();
            Assert.Contains("PDV:Supermercado Laureles, InterviewId:1012006", pantalla);
            Assert.Contains("Sin reja | SUPERMERCADO | Medellín", pantalla);
            Assert.Equal(new[] { "Total=67.2", "Surtido=71", "Precio=77", "Exhibición=63", "Material pop=58" }, Pasos.Tiles(vm.Categories));
            Assert.Contains("Material POP|Afiche de temporada|No instalado", Items(vm));

            // More than 10 digits: the check's message, and the detail stays; Cancelar just closes the search.
            await Buscar("12345678901");
            // The failed length check alerts, and the database still holds the previous interview
            // rather than an empty or partial one.
            Assert.Contains("[Alert] Store Execution: Número de interview no válido para consulta.", Telefono.Pantalla());
            Assert.Equal("Supermercado Laureles", App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().Single().Nombre);
            // An id the server doesn't know: the no-data message, and the detail stays.
            await Buscar("999");
            Assert.Contains("[Alert] Store Execution: No hay datos para consultar.", Telefono.Pantalla());
            Assert.Equal("Supermercado Laureles", App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().Single().Nombre);
            // Reopening the popup and typing an id, then tapping Cancelar, closes it without a
            // query, so the stored detail stays on Laureles.
            await Entorno.Tocar("IcoFiltro");
            Assert.True(vm.PopupBuscarVisible);
            Assert.Null(Telefono.Escribir("txtBuscar", "1012001"));
            await Entorno.Tocar("Cancelar");
            Assert.False(vm.PopupBuscarVisible);
            Assert.Equal("Supermercado Laureles", App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().Single().Nombre);
        }
    }
}
