// Espacios de nombres importados por otros archivos y que ningún tipo declara.
namespace StoreExecution.Models.ResponseModels { }
namespace StoreExecution.Models.ResponseModels.FILTROS { }
namespace StoreExecution.Models.ResponseModels.SEMAFOROS { }
namespace StoreExecution.Models.ResponseModels.NOTIFICACION { }
