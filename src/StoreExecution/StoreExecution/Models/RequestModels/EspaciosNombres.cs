// Espacios de nombres importados por otros archivos y que ningún tipo declara.
namespace StoreExecution.Models.RequestModels.TABLEROGESTIONDATOS { }
namespace StoreExecution.Models.RequestModels.LOGOUT { }
