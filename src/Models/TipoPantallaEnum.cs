namespace StoreExecution.Models
{
    public enum TipoPantallaEnum
    {
        MyDashBoard=1,
        MyStores=2, 
        Detalle=3,
        MyStoresDetalle=4,
        SeguimientoVisitas=5,

        // Orden de pantalla (MT_GetOrdenPantalla) de los tableros que envían la ubicación del dispositivo:
        // Tablero de Ejecución (notas y rutas) y Tiendas Evaluadas (auditorías)
        Tablero_Notas=2,
        /// <summary>
        /// Shares value 2 with MyStores and Tablero_Notas, so ToString and switch labels cannot
        /// tell these three apart.
        /// </summary>
        Tablero_Rutas=2,
        Tablero_Auditorias=3
    }
}
