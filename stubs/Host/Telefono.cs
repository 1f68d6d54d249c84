// Stand-in for the Android platform project (the start): the phone's screen as text, the user's touches, and the wait
// until the app's work settles (no loading dialog, no HTTP request in flight, no async work of the app running, and no
// change on the screen for a while).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microcharts.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using DataGridView = Xamarin.Forms.DataGrid.DataGrid;

namespace StoreExecution.Host
{
    /// <summary>What the user can touch on the screen last printed: a number, a kind, a name and a text.</summary>
    public class Accion
    {
        public int Numero { get; set; }
        public string Tipo { get; set; }
        public string Nombre { get; set; }
        public string Texto { get; set; }
        public object Elemento { get; set; }
        public Action Ejecutar { get; set; }
    }

    public static class Telefono
    {
        #region Espera
        static readonly ConcurrentDictionary<object, byte> solicitudes = new ConcurrentDictionary<object, byte>();
        static IDisposable suscripcion;
        static int vistos;

        /// <summary>How long the screen must stay the same, with no loading dialog and no request, to call the app idle.</summary>
        public static TimeSpan Quietud { get; } = TimeSpan.FromMilliseconds(300);

        /// <summary>The longest wait for the app's work.</summary>
        public static TimeSpan Limite { get; } = TimeSpan.FromSeconds(20);

        /// <summary>HTTP requests sent and not answered yet.</summary>
        public static int SolicitudesEnCurso => solicitudes.Count;

        /// <summary>Starts counting the HTTP requests of the process (idempotent).</summary>
        public static void Escuchar()
        {
            if (suscripcion == null)
                suscripcion = DiagnosticListener.AllListeners.Subscribe(new ObservadorFuentes());
        }

        /// <summary>Waits until the app's work settles; false when the limit passed first.</summary>
        public static async Task<bool> EsperarAsync()
        {
            Escuchar();
            var reloj = Stopwatch.StartNew();
            var quieto = Stopwatch.StartNew();
            string anterior = null;
            while (true)
            {
                await Task.Delay(100);
                string actual;
                try { actual = Dibujar(new List<Accion>()); }
                catch (Exception ex) { actual = "error: " + ex.Message + reloj.ElapsedTicks; }
                // An open alert waits for the user, so the work behind it does not keep the wait going.
                bool ocupado = SolicitudesEnCurso > 0 || UserDialogs.OpenLoadingCount > 0
                    || (HiloPrincipal.Instancia.Operaciones > 0 && UserDialogs.OpenAlerts.Count == 0);
                if (ocupado || actual != anterior)
                {
                    anterior = actual;
                    quieto.Restart();
                }
                else if (quieto.Elapsed >= Quietud)
                    return true;
                if (reloj.Elapsed >= Limite)
                    return false;
            }
        }

        class ObservadorFuentes : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener fuente)
            {
                if (fuente.Name == "HttpHandlerDiagnosticListener")
                    fuente.Subscribe(new ObservadorHttp(), (nombre, a, b) => true);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        class ObservadorHttp : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> evento)
            {
                var solicitud = evento.Value?.GetType().GetProperty("Request")?.GetValue(evento.Value);
                if (solicitud == null)
                    return;
                if (evento.Key == "System.Net.Http.HttpRequestOut.Start")
                    solicitudes[solicitud] = 0;
                else if (evento.Key == "System.Net.Http.HttpRequestOut.Stop")
                    solicitudes.TryRemove(solicitud, out _);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
        #endregion

        #region Paginas
        /// <summary>The page on top: the last popup, else the last modal page, else the main page, descending into containers.</summary>
        public static Page PaginaActual()
        {
            return Cadena().LastOrDefault();
        }

        /// <summary>The pages from the one on top of the stacks down to the page shown (navigation, menu, tabs).</summary>
        static List<Page> Cadena()
        {
            var cadena = new List<Page>();
            Page pagina = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var principal = Application.Current?.MainPage;
            if (pagina == null && principal != null)
                pagina = principal.Navigation.ModalStack.LastOrDefault() ?? principal;
            while (pagina != null)
            {
                cadena.Add(pagina);
                if (pagina is NavigationPage navegacion)
                    pagina = navegacion.CurrentPage;
                else if (pagina is MasterDetailPage menu)
                    pagina = menu.IsPresented ? menu.Master : menu.Detail;
                else if (pagina is TabbedPage pestanas)
                    pagina = pestanas.CurrentPage ?? pestanas.Children.FirstOrDefault();
                else
                    pagina = null;
            }
            return cadena;
        }
        #endregion

        #region Pantalla
        static List<Accion> ultimas = new List<Accion>();

        /// <summary>The screen as text, with the dialogs shown since the last call; numbers what the user can touch.</summary>
        public static string Pantalla()
        {
            var acciones = new List<Accion>();
            string dibujo;
            try
            {
                dibujo = Dibujar(acciones);
            }
            catch (Exception)
            {
                // The app changed the screen while it was read: read it again.
                acciones.Clear();
                dibujo = Dibujar(acciones);
            }
            var texto = new StringBuilder(dibujo);
            ultimas = acciones;
            var registro = UserDialogs.Log;
            if (vistos > registro.Count)
                vistos = 0;
            foreach (var dialogo in registro.Skip(vistos))
                texto.Append(dialogo).Append('\n');
            vistos = registro.Count;
            foreach (var fallo in HiloPrincipal.Fallos())
                texto.Append("[Fallo] ").Append(fallo.GetType().Name).Append(": ").Append(Texto(fallo.Message)).Append('\n');
            foreach (var titulo in UserDialogs.OpenLoadingTitles)
                texto.Append("(cargando: ").Append(titulo).Append(")\n");
            return texto.ToString();
        }

        /// <summary>The alert boxes still open are closed, as the user does with their OK button before the next touch.</summary>
        public static void CerrarAlertas()
        {
            foreach (var alerta in UserDialogs.OpenAlerts)
                HiloPrincipal.Ejecutar(alerta.Dismiss);
        }

        static string Dibujar(List<Accion> acciones)
        {
            var sb = new StringBuilder();
            var cadena = Cadena();
            if (cadena.Count == 0)
                return "(sin pantalla)\n";
            var pagina = cadena.Last();
            var nombres = Nombres(cadena);
            var navegacion = cadena.OfType<NavigationPage>().LastOrDefault();
            var titulada = navegacion != null ? navegacion.CurrentPage : pagina;
            var titulo = titulada?.Title ?? pagina.Title;
            if (string.IsNullOrWhiteSpace(titulo))
                titulo = pagina is Rg.Plugins.Popup.Pages.PopupPage ? "(ventana emergente)" : "(sin título)";
            sb.Append("== ").Append(Texto(titulo)).Append(" ==\n");

            var menu = cadena.OfType<MasterDetailPage>().LastOrDefault();
            if (menu != null && !menu.IsPresented)
                Agregar(sb, acciones, 0, "menu", "menu", "≡ Menú", menu, () => menu.IsPresented = true);

            var pestanas = cadena.OfType<TabbedPage>().LastOrDefault();
            if (pestanas != null)
            {
                sb.Append("Pestañas:\n");
                foreach (var hijo in pestanas.Children.ToList())
                {
                    var marca = hijo == pestanas.CurrentPage ? " *" : "";
                    var h = hijo;
                    Agregar(sb, acciones, 1, "pestaña", h.Title, Texto(h.Title) + marca, h, () => pestanas.CurrentPage = h);
                }
            }

            var barra = new List<ToolbarItem>();
            foreach (var p in cadena.SkipWhile(p => navegacion != null && p != navegacion.CurrentPage))
                barra.AddRange(p.ToolbarItems.OfType<ToolbarItem>());
            foreach (var item in barra)
            {
                var i = item;
                var nombre = string.IsNullOrEmpty(item.Text) ? item.StyleId : item.Text;
                nombre = string.IsNullOrEmpty(nombre) ? Nombre(item, nombres) : nombre;
                Agregar(sb, acciones, 0, "barra", nombre, "barra: " + nombre + Imagen(item.Icon), item, () => i.Activate());
            }

            if (pagina is ContentPage contenido)
                Vista(contenido.Content, sb, acciones, 0, nombres);
            return sb.ToString();
        }

        static void Vista(View vista, StringBuilder sb, List<Accion> acciones, int nivel, Dictionary<object, string> nombres)
        {
            // Only IsVisible hides a view here. A view scrolled out of its ScrollView's window or
            // covered by another view is still printed and touchable, and InputTransparent is not
            // checked. On a phone, none of these would take the user's tap.
            if (vista == null || !vista.IsVisible)
                return;
            string nombre = Nombre(vista, nombres);
            var toques = vista.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            Action tocar = null;
            // A tap here calls SendTapped on every TapGestureRecognizer of the view, including
            // those whose NumberOfTapsRequired is 2, which on Android fire only after a second
            // tap.
            if (toques.Count > 0)
                tocar = () => { foreach (var t in toques) t.SendTapped(vista); };
            string inactivo = vista.IsEnabled ? "" : " (inactivo)";

            switch (vista)
            {
                case Label etiqueta:
                    var texto = TextoEtiqueta(etiqueta);
                    if (tocar != null)
                        Agregar(sb, acciones, nivel, "etiqueta", nombre, texto + inactivo, vista, tocar);
                    else if (!string.IsNullOrWhiteSpace(texto))
                        Linea(sb, nivel, texto);
                    return;
                case Entry entrada:
                    var valor = entrada.IsPassword ? new string('*', (entrada.Text ?? "").Length) : entrada.Text;
                    var etiquetaEntrada = "entrada " + (nombre != null ? nombre + " " : "") + "= \"" + valor + "\""
                        + (string.IsNullOrEmpty(entrada.Placeholder) ? "" : " (" + entrada.Placeholder + ")") + inactivo;
                    Agregar(sb, acciones, nivel, "entrada", nombre ?? entrada.Placeholder, etiquetaEntrada, vista, null);
                    return;
                case Button boton:
                    var textoBoton = !string.IsNullOrEmpty(boton.Text) ? boton.Text : nombre ?? ArchivoImagen(boton.Image) ?? "botón";
                    // SendClicked runs only the Command and Clicked, whereas a finger on a phone
                    // also raises Pressed and Released around them.
                    Agregar(sb, acciones, nivel, "botón", nombre, "[" + textoBoton + "]" + inactivo, vista, () => boton.SendClicked());
                    return;
                case Image imagen:
                    Imagen(sb, acciones, nivel, nombre, ArchivoImagen(imagen.Source), vista, tocar);
                    return;
                case FFImageLoading.Forms.CachedImage cacheada:
                    Imagen(sb, acciones, nivel, nombre, ArchivoImagen(cacheada.Source), vista, tocar);
                    return;
                case Picker selector:
                    Selector(selector, nombre, sb, acciones, nivel, inactivo);
                    return;
                case ListView lista:
                    Lista(lista, nombre, sb, acciones, nivel);
                    return;
                case DataGridView tabla:
                    Tabla(tabla, nombre, sb, acciones, nivel);
                    return;
                case ChartView grafico:
                    var entradas = grafico.Chart?.Entries ?? new Microcharts.Entry[0];
                    Linea(sb, nivel, "gráfico: " + string.Join(", ", entradas.Select(e => e.Label + " = " + (e.ValueLabel ?? e.Value.ToString(CultureInfo.CurrentCulture)))));
                    return;
                case Map mapa:
                    Linea(sb, nivel, "mapa: " + mapa.Pins.Count + " puntos");
                    foreach (var pin in mapa.Pins)
                        Linea(sb, nivel + 1, "• " + pin.Label + (string.IsNullOrEmpty(pin.Address) ? "" : " (" + pin.Address + ")"));
                    return;
            }

            // A tappable layout is one line with its texts, then what inside it is touched apart.
            if (tocar != null)
            {
                var textos = new List<string>();
                var aparte = new List<View>();
                foreach (var hijo in Hijos(vista))
                    Textos(hijo, textos, toques, aparte);
                int interior = nivel;
                if (textos.Count > 0 || nombre != null)
                {
                    Agregar(sb, acciones, nivel, "toque", nombre, (nombre != null ? nombre + ": " : "") + string.Join(" | ", textos) + inactivo, vista, tocar);
                    interior = nivel + 1;
                }
                foreach (var v in aparte)
                    Vista(v, sb, acciones, interior, nombres);
                return;
            }
            // Plain texts side by side (a horizontal stack, a row of a grid) share a line.
            var hijos = Hijos(vista).Where(h => h != null && h.IsVisible).ToList();
            IEnumerable<List<View>> grupos;
            if (vista is StackLayout pila && pila.Orientation == StackOrientation.Horizontal)
                grupos = new[] { hijos };
            else if (vista is Grid && !(vista is DataGridView))
                grupos = hijos.GroupBy(h => Grid.GetRow(h)).OrderBy(g => g.Key).Select(g => g.OrderBy(h => Grid.GetColumn(h)).ToList());
            else
                grupos = hijos.Select(h => new List<View> { h });
            foreach (var grupo in grupos)
            {
                var textos = new List<string>();
                foreach (var hijo in grupo)
                {
                    var propios = new List<string>();
                    var aparte = new List<View>();
                    Textos(hijo, propios, null, aparte);
                    if (aparte.Count == 0 && grupo.Count > 1)
                    {
                        textos.AddRange(propios);
                        continue;
                    }
                    if (textos.Count > 0)
                        Linea(sb, nivel, string.Join("  ", textos));
                    textos.Clear();
                    Vista(hijo, sb, acciones, nivel, nombres);
                }
                if (textos.Count > 0)
                    Linea(sb, nivel, string.Join("  ", textos));
            }
        }

        static IEnumerable<View> Hijos(View vista)
        {
            switch (vista)
            {
                case ContentView contenedor: return new[] { contenedor.Content };
                case ScrollView desplazable: return new[] { desplazable.Content };
                case Layout<View> disposicion: return disposicion.Children.ToList();
                default: return new View[0];
            }
        }

        /// <summary>
        /// The texts inside a view, in order; with a list for them, what is touched on its own (with other gestures than
        /// the ones given, or a control) is put there instead.
        /// </summary>
        static void Textos(View vista, List<string> textos, ICollection<TapGestureRecognizer> propios = null, List<View> aparte = null)
        {
            if (vista == null || !vista.IsVisible)
                return;
            if (aparte != null && Aparte(vista, propios))
            {
                aparte.Add(vista);
                return;
            }
            if (vista is Label etiqueta)
            {
                var t = TextoEtiqueta(etiqueta);
                if (!string.IsNullOrWhiteSpace(t))
                    textos.Add(t);
            }
            else if (vista is Image imagen && ArchivoImagen(imagen.Source) != null)
                textos.Add("(" + ArchivoImagen(imagen.Source) + ")");
            else if (vista is FFImageLoading.Forms.CachedImage cacheada && ArchivoImagen(cacheada.Source) != null)
                textos.Add("(" + ArchivoImagen(cacheada.Source) + ")");
            else if (vista is Button boton)
                textos.Add("[" + boton.Text + "]");
            foreach (var hijo in Hijos(vista))
                Textos(hijo, textos, propios, aparte);
        }

        static bool Aparte(View vista, ICollection<TapGestureRecognizer> propios)
        {
            if (vista is Button || vista is Entry || vista is Picker || vista is ListView || vista is DataGridView || vista is ChartView || vista is Map)
                return true;
            return vista.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => propios == null || !propios.Contains(g));
        }

        static void Imagen(StringBuilder sb, List<Accion> acciones, int nivel, string nombre, string archivo, View vista, Action tocar)
        {
            var texto = "imagen " + (nombre != null ? nombre + " " : "") + "(" + (archivo ?? "sin imagen") + ")";
            if (tocar != null)
                Agregar(sb, acciones, nivel, "imagen", nombre ?? archivo, texto, vista, tocar);
            else
                Linea(sb, nivel, texto);
        }

        static void Selector(Picker selector, string nombre, StringBuilder sb, List<Accion> acciones, int nivel, string inactivo)
        {
            var elementos = ElementosSelector(selector);
            var elegido = selector.SelectedIndex >= 0 && selector.SelectedIndex < elementos.Count ? elementos[selector.SelectedIndex] : "(ninguno)";
            Agregar(sb, acciones, nivel, "selector", nombre ?? selector.Title,
                "selector " + (nombre != null ? nombre + " " : "") + "\"" + selector.Title + "\": " + elegido + inactivo, selector, null);
            for (int i = 0; i < elementos.Count; i++)
                Linea(sb, nivel + 1, (i + 1) + ". " + elementos[i]);
        }

        /// <summary>The texts a picker shows for its items.</summary>
        public static List<string> ElementosSelector(Picker selector)
        {
            return selector.Items.ToList();
        }

        static void Lista(ListView lista, string nombre, StringBuilder sb, List<Accion> acciones, int nivel)
        {
            var items = (lista.ItemsSource ?? new object[0]).Cast<object>().ToList();
            var celdas = lista.Cells;
            Linea(sb, nivel, "lista " + (nombre != null ? nombre + " " : "") + "(" + items.Count + ")");
            for (int i = 0; i < items.Count && i < celdas.Count; i++)
            {
                var textos = new List<string>();
                if (celdas[i] is ViewCell celda)
                    Textos(celda.View, textos);
                var fila = items[i];
                var marca = Equals(lista.SelectedItem, fila) ? " *" : "";
                Agregar(sb, acciones, nivel + 1, "fila", null, string.Join(" | ", textos) + marca, fila, () => lista.SendItemTapped(fila));
            }
        }

        static void Tabla(DataGridView tabla, string nombre, StringBuilder sb, List<Accion> acciones, int nivel)
        {
            var filas = tabla.Rows;
            var columnas = tabla.Columns.ToList();
            Linea(sb, nivel, "tabla " + (nombre != null ? nombre + " " : "") + "(" + filas.Count + (tabla.IsRefreshing ? ", actualizando" : "") + "): "
                + string.Join(" | ", columnas.Select(c => c.Title)));
            foreach (var fila in filas)
            {
                var celdas = new List<string>();
                foreach (var columna in columnas)
                {
                    var textos = new List<string>();
                    Textos(tabla.CreateCell(fila, columna), textos);
                    celdas.Add(string.Join(" ", textos));
                }
                var texto = string.Join(" | ", celdas) + (Equals(tabla.SelectedItem, fila) ? " *" : "");
                if (tabla.SelectionEnabled)
                {
                    var item = fila;
                    Agregar(sb, acciones, nivel + 1, "fila", null, texto, fila, () => tabla.SelectedItem = item);
                }
                else
                    Linea(sb, nivel + 1, texto);
            }
        }

        static void Agregar(StringBuilder sb, List<Accion> acciones, int nivel, string tipo, string nombre, string texto, object elemento, Action ejecutar)
        {
            var accion = new Accion { Numero = acciones.Count + 1, Tipo = tipo, Nombre = nombre, Texto = texto, Elemento = elemento, Ejecutar = ejecutar };
            acciones.Add(accion);
            Linea(sb, nivel, "[" + accion.Numero + "] " + texto);
        }

        static void Linea(StringBuilder sb, int nivel, string texto)
        {
            sb.Append(' ', 2 * nivel).Append(Texto(texto)).Append('\n');
        }

        static string Texto(string texto)
        {
            return (texto ?? "").Replace("\r", "").Replace("\n", " / ");
        }

        static string TextoEtiqueta(Label etiqueta)
        {
            if (etiqueta.FormattedText != null)
                return string.Concat(etiqueta.FormattedText.Spans.Select(s => s.Text));
            return etiqueta.Text;
        }

        static string Imagen(FileImageSource icono)
        {
            var archivo = ArchivoImagen(icono);
            return archivo == null ? "" : " (" + archivo + ")";
        }

        static string ArchivoImagen(ImageSource fuente)
        {
            switch (fuente)
            {
                case null: return null;
                case FileImageSource archivo: return System.IO.Path.GetFileName(archivo.File);
                case UriImageSource uri: return uri.Uri == null ? null : System.IO.Path.GetFileName(uri.Uri.AbsolutePath);
                case StreamImageSource _: return "foto";
                default: return fuente.ToString();
            }
        }

        #endregion

        #region Nombres
        /// <summary>The x:Name of an element: its StyleId, else the field the page or one of its controls keeps it in.</summary>
        static string Nombre(object elemento, Dictionary<object, string> nombres)
        {
            if (elemento is Element e && !string.IsNullOrEmpty(e.StyleId))
                return e.StyleId;
            return nombres.TryGetValue(elemento, out var nombre) ? nombre : null;
        }

        static Dictionary<object, string> Nombres(object raiz)
        {
            var nombres = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            foreach (var dueno in Duenos(raiz))
                Campos(dueno, nombres);
            return nombres;
        }

        static IEnumerable<object> Duenos(object raiz)
        {
            var pendientes = new Stack<object>();
            if (raiz is IEnumerable varios)
                foreach (var r in varios) pendientes.Push(r);
            else
                pendientes.Push(raiz);
            var vistos = new HashSet<object>(ReferenceEqualityComparer.Instance);
            while (pendientes.Count > 0)
            {
                var actual = pendientes.Pop();
                if (actual == null || !vistos.Add(actual))
                    continue;
                yield return actual;
                if (actual is ContentPage pagina)
                    pendientes.Push(pagina.Content);
                else if (actual is View vista)
                    foreach (var hijo in Hijos(vista)) pendientes.Push(hijo);
            }
        }

        static void Campos(object dueno, Dictionary<object, string> nombres)
        {
            for (var tipo = dueno.GetType(); tipo != null && tipo.Assembly != typeof(Element).Assembly; tipo = tipo.BaseType)
            {
                foreach (var campo in tipo.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Element).IsAssignableFrom(campo.FieldType))
                        continue;
                    var valor = campo.GetValue(dueno);
                    if (valor != null && !nombres.ContainsKey(valor) && !campo.Name.Contains("<"))
                        nombres[valor] = campo.Name;
                }
            }
        }
        #endregion

        #region Toques
        /// <summary>Finds what the user means on the screen: a number of the last screen, else a name, a text, a part of a text.</summary>
        public static Accion Buscar(string nombreOTexto, string tipo = null)
        {
            if (int.TryParse(nombreOTexto, out int numero) && numero >= 1 && numero <= ultimas.Count)
                return ultimas[numero - 1];
            var acciones = new List<Accion>();
            Dibujar(acciones);
            var candidatas = acciones.Where(a => tipo == null || a.Tipo == tipo).ToList();
            return candidatas.FirstOrDefault(a => string.Equals(a.Nombre, nombreOTexto, StringComparison.OrdinalIgnoreCase))
                ?? candidatas.FirstOrDefault(a => string.Equals(Limpio(a.Texto), nombreOTexto, StringComparison.OrdinalIgnoreCase))
                ?? candidatas.FirstOrDefault(a => a.Texto.IndexOf(nombreOTexto, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>The element behind what the user means on the screen (see Buscar), as T.</summary>
        public static T Elemento<T>(string nombreOTexto) where T : class
        {
            return Buscar(nombreOTexto)?.Elemento as T;
        }

        static string Limpio(string texto)
        {
            return texto.Trim('[', ']', ' ', '*');
        }

        /// <summary>Taps a button, a tappable label, image or layout, a toolbar item, a list or grid row, a tab or the menu.</summary>
        public static string Tocar(string nombreOTexto)
        {
            var accion = Buscar(nombreOTexto);
            if (accion == null)
                return "No hay \"" + nombreOTexto + "\" en la pantalla.";
            if (accion.Ejecutar == null)
                return "\"" + accion.Texto + "\" no se toca: use type o pick.";
            if (accion.Elemento is VisualElement v && !v.IsEnabled)
                return "\"" + accion.Texto + "\" está inactivo.";
            // The action runs on the calling thread under HiloPrincipal, but what it later posts
            // runs on pool threads, side by side and beside the next screen read. Android runs
            // such callbacks one at a time on its main thread.
            HiloPrincipal.Ejecutar(accion.Ejecutar);
            return null;
        }

        /// <summary>Two taps in a row on the same thing, as a double tap.</summary>
        public static string TocarDosVeces(string nombreOTexto)
        {
            // A double tap here is two full single taps, so each recognizer of the view fires
            // twice. The second tap goes to whatever the first one left on the screen. Android's
            // double tap fires a two-tap recognizer once.
            var error = Tocar(nombreOTexto);
            return error ?? Tocar(nombreOTexto);
        }

        /// <summary>Types a text into an entry (by number, x:Name or placeholder).</summary>
        public static string Escribir(string entrada, string texto)
        {
            var accion = Buscar(entrada, "entrada");
            if (!(accion?.Elemento is Entry campo))
                return "No hay una entrada \"" + entrada + "\".";
            if (!campo.IsEnabled)
                return "La entrada \"" + entrada + "\" está inactiva.";
            // The whole text replaces Text in one assignment, so TextChanged fires once and
            // Focused, Unfocused and Completed never fire. On a phone, the keyboard edits a
            // focused entry key by key.
            HiloPrincipal.Ejecutar(() => campo.Text = texto);
            return null;
        }

        /// <summary>Picks an item of a picker by its text (or part of it) or its number (from 1).</summary>
        public static string Elegir(string selector, string item)
        {
            var accion = Buscar(selector, "selector");
            if (!(accion?.Elemento is Picker lista))
                return "No hay un selector \"" + selector + "\".";
            var elementos = ElementosSelector(lista);
            int indice = elementos.FindIndex(t => string.Equals(t, item, StringComparison.OrdinalIgnoreCase));
            if (indice < 0)
                indice = elementos.FindIndex(t => t != null && t.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (indice < 0 && int.TryParse(item, out int numero) && numero >= 1 && numero <= elementos.Count)
                indice = numero - 1;
            if (indice < 0)
                return "El selector no tiene \"" + item + "\".";
            // The index is set without opening the picker's list and without the IsEnabled check
            // that Escribir makes, so a disabled picker takes the choice here. On a phone, a
            // disabled picker would not open.
            HiloPrincipal.Ejecutar(() => lista.SelectedIndex = indice);
            return null;
        }

        /// <summary>Opens the menu; with an item, picks it.</summary>
        public static string Menu(string item = null)
        {
            var menu = Cadena().OfType<MasterDetailPage>().LastOrDefault();
            if (menu == null)
                return "Esta pantalla no tiene menú.";
            HiloPrincipal.Ejecutar(() => menu.IsPresented = true);
            if (string.IsNullOrEmpty(item))
                return null;
            var filas = new List<Accion>();
            Dibujar(filas);
            filas = filas.Where(a => a.Tipo == "fila").ToList();
            var accion = int.TryParse(item, out int numero) && numero >= 1 && numero <= filas.Count ? filas[numero - 1]
                : filas.FirstOrDefault(a => a.Texto.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (accion == null)
                return "El menú no tiene \"" + item + "\".";
            HiloPrincipal.Ejecutar(accion.Ejecutar);
            return null;
        }

        /// <summary>Switches to a tab by title or number (from 1).</summary>
        public static string Pestana(string nombre)
        {
            var pestanas = Cadena().OfType<TabbedPage>().LastOrDefault();
            if (pestanas == null)
                return "Esta pantalla no tiene pestañas.";
            var hijos = pestanas.Children.ToList();
            var hijo = hijos.FirstOrDefault(h => string.Equals(h.Title, nombre, StringComparison.OrdinalIgnoreCase))
                ?? hijos.FirstOrDefault(h => h.Title != null && h.Title.IndexOf(nombre, StringComparison.OrdinalIgnoreCase) >= 0);
            if (hijo == null && int.TryParse(nombre, out int numero) && numero >= 1 && numero <= hijos.Count)
                hijo = hijos[numero - 1];
            if (hijo == null)
                return "No hay la pestaña \"" + nombre + "\".";
            HiloPrincipal.Ejecutar(() => pestanas.CurrentPage = hijo);
            return null;
        }

        /// <summary>The back button: closes the popup, the menu or the modal page, or goes back in the navigation.</summary>
        public static string Atras()
        {
            string mensaje = null;
            HiloPrincipal.Ejecutar(() => mensaje = AtrasEnHilo());
            return mensaje;
        }

        static string AtrasEnHilo()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed() && PopupNavigation.Instance.PopupStack.Contains(popup))
                    PopupNavigation.Instance.PopAsync();
                return null;
            }
            var principal = Application.Current?.MainPage;
            if (principal == null)
                return "No hay pantalla.";
            var modal = principal.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed() && principal.Navigation.ModalStack.Contains(modal))
                    principal.Navigation.PopModalAsync();
                return null;
            }
            var cadena = Cadena();
            var menu = cadena.OfType<MasterDetailPage>().LastOrDefault();
            if (menu != null && menu.IsPresented)
            {
                menu.IsPresented = false;
                return null;
            }
            // The hardware button first; a page that keeps it still leaves with the arrow of the navigation bar.
            var navegacion = cadena.OfType<NavigationPage>().LastOrDefault();
            var arriba = navegacion?.CurrentPage;
            bool atendido = principal.SendBackButtonPressed();
            if (navegacion != null && navegacion.CurrentPage == arriba && navegacion.StackDepth > 1)
            {
                navegacion.PopAsync();
                return null;
            }
            // Where Android would pass the button to the activity and leave the app, only this
            // message comes back and the page stays on screen.
            return atendido ? null : "(la aplicación pasaría a segundo plano)";
        }

        /// <summary>Pulls to refresh the grid on the screen (the first, or the one named).</summary>
        public static string Refrescar(string nombre = null)
        {
            var tablas = new List<DataGridView>();
            var pagina = PaginaActual() as ContentPage;
            foreach (var e in Duenos(pagina?.Content))
                if (e is DataGridView t && t.IsVisible)
                    tablas.Add(t);
            var nombres = Nombres(pagina);
            var tabla = nombre == null ? tablas.FirstOrDefault() : tablas.FirstOrDefault(t => Nombre(t, nombres) == nombre);
            if (tabla == null)
                return "No hay una tabla para refrescar.";
            if (tabla.PullToRefreshCommand == null)
                return "La tabla no se refresca.";
            HiloPrincipal.Ejecutar(tabla.BeginRefresh);
            return null;
        }
        #endregion
    }
}
