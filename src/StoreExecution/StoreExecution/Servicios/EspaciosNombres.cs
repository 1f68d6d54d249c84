// Espacios de nombres importados por otros archivos y que ningún tipo declara.
namespace StoreExecution.Servicios.Logica_Negocio { }
namespace StoreExecution.Servicios.Geolocalizacion { }
namespace StoreExecution.Servicios.Conexiones { }
namespace StoreExecution.Servicios.TempAppRefreshKraken { }
namespace StoreExecution.Servicios.LogicaNOTAS { }
namespace StoreExecution.Servicios.PCL { }
