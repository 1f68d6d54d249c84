using System.Threading.Tasks;
using StoreExecution.Host;
using StoreExecution.Views;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    public class InicioTests
    {
        [Fact]
        public async Task SinUsuarioAbreLoginYConUsuarioGuardadoAbreElMenu()
        {
            var pantalla = await Entorno.Ingresar("ana.rojas@storeexec.example", "Sabana2025");
            Assert.Contains("Reporte General", pantalla);

            await Entorno.Arrancar();
            Assert.IsAssignableFrom<MasterDetailPage>(Plataforma.Aplicacion.MainPage);
            Assert.Contains("Reporte General", Telefono.Pantalla());
        }
    }
}
