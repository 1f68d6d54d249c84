// Espacios de nombres importados por otros archivos y que ningún tipo declara.
namespace StoreExecution.Helper { }
namespace StoreExecution.Localization { }
namespace StoreExecution.Compatibility { }
namespace StoreExecution.ServiceUtilities.Compatibility { }
namespace StoreExecution.Controls.Loading { }
namespace StoreExecution.Code.Mensajes { }
