// Espacios de nombres importados por otros archivos y que ningún tipo declara.
namespace StoreExecution.Models.NG { }
namespace StoreExecution.Models.Filtros { }
