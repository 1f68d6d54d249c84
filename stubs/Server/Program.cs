// Stand-in for the app's REST server: command-line start, `dotnet run --project stubs/Server -- --port 5001 [--data file]`.
using System;
using System.Threading.Tasks;
using StoreExecution.Server;

int puerto = 5001;
string datos = null;
for (int i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--port") puerto = int.Parse(args[i + 1]);
    if (args[i] == "--data") datos = args[i + 1];
}

await using var servidor = await Servidor.Iniciar(puerto, datos);
Console.WriteLine($"Servidor en {servidor.UrlBase} (Cognito: {servidor.UrlCognito}). Ctrl+C para detener.");
await servidor.Esperar();
