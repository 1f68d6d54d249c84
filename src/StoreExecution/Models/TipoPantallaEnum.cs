namespace StoreExecution.Models
{
    public enum TipoPantallaEnum
    {
        MyDashBoard=1,
        MyStores=2, 
        Detalle=3
    }
}
