namespace StoreExecution.Models
{
    /// <summary>
    /// Orden de pantalla (MT_GetOrdenPantalla) de las pantallas que guardan filtros.
    /// </summary>
    public enum PantallasFiltros
    {
        /// <summary>
        /// These values differ from TipoPantallaEnum: Detalle is 4 here and 3 there.
        /// </summary>
        MyStores = 3,
        Detalle = 4
    }
}
