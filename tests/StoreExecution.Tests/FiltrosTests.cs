/*
 * Tests for the screen filters popup and its value selection popup, driven as Ana after signing
 * in. The helpers read the popup's rows straight from its layout. Each row is a Grid holding an
 * EntryFilter and its trash Button, inside a ScrollView and StackLayout. Estado turns the rows
 * into short strings that mark required and disabled filters. Taps run on the main thread and then
 * wait through Entorno.Tocar. The first test covers defaults, a child filter that depends on its
 * parent, the trash buttons, the required Ola, Limpiar, Cancelar and Consultar on the stores
 * screen. The second covers search in the value list and a report narrowed to one region.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using StoreExecution.Host;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    /// <summary>The screen filters popup and its value selection popup.</summary>
    public class FiltrosTests
    {
        /// <summary>
        /// These are Ana's sign-in credentials, the same ones NotificacionesTests uses.
        /// </summary>
        const string Ana = "ana.rojas@storeexec.example";
        const string Clave = "Sabana2025";

        #region Pasos
        /// <summary>The rows of the filters popup on top: the filter and its trash button.</summary>
        static List<(EntryFilter Filtro, Button Basura)> Filas()
        {
            // The layout path is fixed: grid child 0 is the filter and child 1 its trash button.
            // Any other popup layout fails these casts with InvalidCastException.
            var pagina = Assert.IsType<PopupFiltrosPage>(Telefono.PaginaActual());
            return ((StackLayout)((ScrollView)pagina.Content).Content).Children.OfType<Grid>()
                .Select(g => ((EntryFilter)g.Children[0], (Button)g.Children[1])).ToList();
        }

        /// <summary>
        /// Single fails when no row, or more than one row, has that title.
        /// </summary>
        static EntryFilter Fila(string titulo) => Filas().Single(f => f.Filtro.Titulo == titulo).Filtro;

        /// <summary>Each row as "title=chosen value" ("title=" when empty), with "*" when required and "-" when disabled.</summary>
        static string[] Estado() => Filas().Select(f => f.Filtro).Select(f =>
            f.Titulo + (f.EsObligatorio ? "*" : "") + (f.IsEnabled ? "" : "-") + "=" + f.SelectedItem?.Name.Trim()).ToArray();

        /// <summary>Taps the row of that filter (its text may be the title or the chosen value).</summary>
        static Task TocarFila(string titulo)
        {
            var fila = Fila(titulo);
            // The row must have exactly one tap recognizer. The lambda returns null so that
            // Entorno.Tocar's null check passes.
            return Entorno.Tocar(() => { HiloPrincipal.Ejecutar(() => fila.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(fila)); return null; });
        }

        static async Task Elegir(string titulo, string valor)
        {
            await TocarFila(titulo);
            // The second tap picks the option by its text in the selection popup that the row
            // opened.
            await Entorno.Tocar(valor);
        }

        static async Task Basura(string titulo)
        {
            var boton = Filas().Single(f => f.Filtro.Titulo == titulo).Basura;
            // The trash button's Clicked is raised on the main thread, then the wait follows.
            await Entorno.Tocar(() => { HiloPrincipal.Ejecutar(boton.SendClicked); return null; });
        }

        /// <summary>
        /// Category items are flattened to "ItemName=ItemValue" in the invariant culture, so 77.8
        /// is always written with a dot, for example "Total=77.8".
        /// </summary>
        static string[] Notas(IEnumerable<Categories> categorias) => categorias
            .SelectMany(c => c.CategoryItem).Select(i => i.ItemName + "=" + i.ItemValue.ToString(CultureInfo.InvariantCulture)).ToArray();
        #endregion

        [Fact]
        public async Task FiltrosDeLaPantallaConDefectosHijosBasuraLimpiarCancelarYConsultar()
        {
            await Entorno.Ingresar(Ana, Clave);
            await Entorno.Tocar(() => Telefono.Menu("Tiendas Evaluadas"));
            var tiendas = Telefono.PaginaActual();
            await Entorno.Tocar("IcoFiltro");
            Assert.Equal("Filtros para Consulta", Telefono.PaginaActual().Title);
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "Ciudad=", "Canal=", "Vendedor=", "Ruta=" }, Estado());

            // Ruta depends on Vendedor: no options until a seller is chosen, then that seller's routes.
            Assert.Empty(Fila("Ruta").DataSource);
            // Choosing Vendedor fills Ruta's options with that seller's two routes.
            await Elegir("Vendedor", "Luis Pardo");
            Assert.Equal(new[] { "Ruta Bogotá Norte", "Ruta Bogotá Sur" }, Fila("Ruta").DataSource.Select(f => f.Name.Trim()));
            await Elegir("Ruta", "Ruta Bogotá Sur");
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "Ciudad=", "Canal=", "Vendedor=Luis Pardo", "Ruta=Ruta Bogotá Sur" }, Estado());

            // The trash clears the filter and disables and clears its children; Limpiar restores the defaults.
            await Basura("Vendedor");
            // "Ruta-=" marks Ruta as disabled and empty, because its parent Vendedor was cleared.
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "Ciudad=", "Canal=", "Vendedor=", "Ruta-=" }, Estado());
            // With Ola trashed, Consultar only raises the required alert, and the popup stays on
            // top.
            await Basura("Ola");
            await Entorno.Tocar("Consultar");
            Assert.Contains("[Alert] Store Execution: Favor seleccione el filtro OLA, ya que éste es requerido.", Telefono.Pantalla());
            Assert.IsType<PopupFiltrosPage>(Telefono.PaginaActual());
            await Elegir("Canal", "SUPERMERCADO");
            // Limpiar clears Canal and puts Ola back to its default. Ruta stays disabled while
            // Vendedor is empty.
            await Entorno.Tocar("Limpiar");
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "Ciudad=", "Canal=", "Vendedor=", "Ruta-=" }, Estado());

            // Cancelar leaves the screen as it was.
            await Elegir("Canal", "SUPERMERCADO");
            // Assert.Same below checks for the very same page instance, so Cancelar neither
            // rebuilt nor replaced the stores screen.
            await Entorno.Tocar("Cancelar");
            Assert.Same(tiendas, Telefono.PaginaActual());
            Assert.Equal("Cancelado", App.MensajeGlobal);
            // These are the unfiltered notes, so the cancelled choice of SUPERMERCADO was not
            // applied.
            Assert.Equal(new[] { "Total=77.8", "Drogueria=76.5", "Supermercado=73.1", "Tienda=80.9" }, Notas(((MyStoresViewModel)tiendas.BindingContext).Categories));

            // Consultar re-queries with the choice, which the popup keeps for the next time.
            await Entorno.Tocar("IcoFiltro");
            // The popup kept no SUPERMERCADO choice from the cancelled run, and the query now
            // narrows to Luis Pardo's southern route.
            await Elegir("Vendedor", "Luis Pardo");
            await Elegir("Ruta", "Ruta Bogotá Sur");
            await Entorno.Tocar("Consultar");
            Assert.Same(tiendas, Telefono.PaginaActual());
            // This route has no supermarket, so the Supermercado category drops out of the
            // results.
            Assert.Equal(new[] { "Total=88.6", "Drogueria=85.2", "Tienda=92" }, Notas(((MyStoresViewModel)tiendas.BindingContext).Categories));
            var pantalla = Telefono.Pantalla();
            // The breadcrumb lists the chosen values, each followed by a slash, with the default
            // Ola first.
            Assert.Contains("Ola 2 - Mayo 2025/Luis Pardo/Ruta Bogotá Sur/", pantalla);
            Assert.Contains("(iconHouse.png)  2  |", pantalla);
            await Entorno.Tocar("IcoFiltro");
            // Reopening the popup shows the choices that were applied, kept from the last
            // Consultar.
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "Ciudad=", "Canal=", "Vendedor=Luis Pardo", "Ruta=Ruta Bogotá Sur" }, Estado());
            await Entorno.Tocar("Cancelar");
        }

        [Fact]
        public async Task ElegirUnValorConBusquedaLlenaLaFilaYLaConsultaSeAcota()
        {
            await Entorno.Ingresar(Ana, Clave);
            await Entorno.Tocar("IcoFiltro");
            // On the report screen shown after sign-in, the popup offers País and Región instead
            // of Vendedor and Ruta.
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "País=", "Región=", "Ciudad=", "Canal=" }, Estado());

            await TocarFila("Región");
            var popup = Assert.IsType<PopupSeleccionFiltroPage>(Telefono.PaginaActual());
            Assert.Equal("Región", popup.Vm.Titulo);
            Assert.Equal(new[] { "Andina", "Caribe", "Pacífico" }, popup.Vm.ListaOpciones.Select(f => f.Name.Trim()));
            // The search matches regardless of case: "CAR" and "car" both leave only Caribe, and
            // empty text brings back all three options.
            await Entorno.Tocar(() => Telefono.Escribir("txtBuscar", "CAR"));
            Assert.Equal(new[] { "Caribe" }, popup.Vm.ListaOpciones.Select(f => f.Name.Trim()));
            await Entorno.Tocar(() => Telefono.Escribir("txtBuscar", ""));
            Assert.Equal(3, popup.Vm.ListaOpciones.Count);
            await Entorno.Tocar(() => Telefono.Escribir("txtBuscar", "car"));
            await Entorno.Tocar("Caribe");

            Assert.IsType<PopupFiltrosPage>(Telefono.PaginaActual());
            Assert.Equal(new[] { "Ola*=Ola 2 - Mayo 2025", "País=", "Región=Caribe", "Ciudad=", "Canal=" }, Estado());
            // The row that holds a chosen value is drawn in black.
            Assert.Equal(Color.Black, Fila("Región").TextColor);
            await Entorno.Tocar("Consultar");

            // Caribe: the three stores of Barranquilla.
            var reporte = Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            // The expected Total, 84.8, matches the mean of the four KPI notes:
            // (89+87.3+78.7+84.3)/4 = 84.825.
            Assert.Equal(new[] { "Total=84.8", "Surtido=89", "Precio=87.3", "Exhibición=78.7", "Material pop=84.3", "Supermercado=88", "Tienda=83.2" },
                Notas(((PanoramicViewModel)reporte.BindingContext).Categories));
            var pantalla = Telefono.Pantalla();
            Assert.Contains("Ola 2 - Mayo 2025/Caribe/", pantalla);
            Assert.Contains("(iconHouse.png)  3  |", pantalla);
        }
    }
}
