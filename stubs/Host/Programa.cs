// Stand-in for the Android platform project (the start): runs the app on a text screen and reads the user's commands from
// standard input, one a line, so it runs by hand or through a pipe.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace StoreExecution.Host
{
    public static class Programa
    {
        const string Ayuda =
            "Órdenes: type <entrada> <texto> | tap <nombre|texto|número> | tap2 <...> (doble toque) | pick <selector> <elemento|número>\n" +
            "         menu [elemento] | tab <nombre|número> | back | refresh [tabla] | offline | online | sleep | resume | show | quit";

        public static async Task<int> Main(string[] args)
        {
            string servidor = null;
            string datos = "./.storeexecution", posicion = null, foto = null;
            for (int i = 0; i < args.Length; i++)
            {
                string valor = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--server": servidor = valor; i++; break;
                    case "--data": datos = valor; i++; break;
                    case "--position": posicion = valor; i++; break;
                    case "--photo": foto = valor; i++; break;
                    default:
                        Console.Error.WriteLine("Uso: Host [--server host:puerto] [--data carpeta] [--position lat,lon] [--photo archivo]");
                        return 2;
                }
            }
            if (string.IsNullOrEmpty(servidor))
            {
                Console.Error.WriteLine("Falta el servidor: --server host:puerto.");
                return 2;
            }
            Console.OutputEncoding = Encoding.UTF8;

            Plataforma.Configurar(servidor, datos, posicion, foto);
            Plataforma.Arrancar();
            await Telefono.EsperarAsync();
            Console.Write(Telefono.Pantalla());

            string linea;
            while ((linea = Console.ReadLine()) != null)
            {
                var partes = Partir(linea);
                if (partes.Count == 0)
                    continue;
                Console.WriteLine();
                Console.WriteLine("> " + linea.Trim());
                if (partes[0] == "quit")
                    break;
                string mensaje;
                try
                {
                    // Every command first closes the alerts still open, as if their OK button were
                    // tapped. On a phone, an alert stays until the user closes it.
                    Telefono.CerrarAlertas();
                    mensaje = Ejecutar(partes);
                }
                catch (Exception ex)
                {
                    mensaje = "Error: " + ex.GetBaseException().Message;
                }
                if (mensaje != null)
                    Console.WriteLine(mensaje);
                if (!await Telefono.EsperarAsync())
                    Console.WriteLine("(la aplicación sigue ocupada)");
                Console.Write(Telefono.Pantalla());
            }
            // The app's work in flight ends before the process does.
            await Telefono.EsperarAsync();
            return 0;
        }

        static string Ejecutar(List<string> p)
        {
            string uno = p.Count > 1 ? p[1] : null;
            string resto = p.Count > 2 ? string.Join(" ", p.GetRange(2, p.Count - 2)) : "";
            switch (p[0])
            {
                case "type": return uno == null ? "Uso: type <entrada> <texto>" : Telefono.Escribir(uno, resto);
                case "tap": return uno == null ? "Uso: tap <nombre|texto|número>" : Telefono.Tocar(string.Join(" ", p.GetRange(1, p.Count - 1)));
                case "tap2": return uno == null ? "Uso: tap2 <nombre|texto|número>" : Telefono.TocarDosVeces(string.Join(" ", p.GetRange(1, p.Count - 1)));
                case "pick": return uno == null || resto == "" ? "Uso: pick <selector> <elemento|número>" : Telefono.Elegir(uno, resto);
                case "menu": return Telefono.Menu(uno == null ? null : string.Join(" ", p.GetRange(1, p.Count - 1)));
                case "tab": return uno == null ? "Uso: tab <nombre|número>" : Telefono.Pestana(string.Join(" ", p.GetRange(1, p.Count - 1)));
                case "back": return Telefono.Atras();
                case "refresh": return Telefono.Refrescar(uno);
                case "offline": CrossConnectivity.Current.ForcedState = false; return "(sin conexión)";
                case "online": CrossConnectivity.Current.ForcedState = null; return "(con conexión)";
                case "sleep": Plataforma.Dormir(); return "(la aplicación pasa a segundo plano)";
                case "resume": Plataforma.Despertar(); return "(la aplicación vuelve)";
                case "show": return null;
                default: return "Orden desconocida: " + p[0] + "\n" + Ayuda;
            }
        }

        /// <summary>Splits a command line by spaces; double quotes keep a text with spaces together.</summary>
        static List<string> Partir(string linea)
        {
            var partes = new List<string>();
            var actual = new StringBuilder();
            bool comillas = false, hay = false;
            foreach (char c in linea)
            {
                if (c == '"') { comillas = !comillas; hay = true; }
                else if (char.IsWhiteSpace(c) && !comillas)
                {
                    if (hay) partes.Add(actual.ToString());
                    actual.Clear();
                    hay = false;
                }
                else { actual.Append(c); hay = true; }
            }
            if (hay) partes.Add(actual.ToString());
            return partes;
        }
    }
}
