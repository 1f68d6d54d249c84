namespace StoreExecution.Views.Modals
{
    /// <summary>
    /// Orden de pantalla (MT_GetOrdenPantalla) del detalle de la auditoría y de la lista a la que se regresa.
    /// </summary>
    public enum UITabs
    {
        /// <summary>
        /// These are fixed screen order numbers, not positions, so changing a value changes which
        /// screen is looked up.
        /// </summary>
        ListaAudi = 3,
        StoreCheck = 4
    }
}
