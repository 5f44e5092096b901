// Namespaces that files import but that supply nothing they use.
namespace Base { }
namespace Infrastructure.Common.Descriptors { }
namespace Infrastructure.Common.Helper { }
namespace Infrastructure.Common.Helpers { }
namespace Infrastructure.Common.ViewModels { }
namespace Infrastructure.Common.Structs.PosStructs { }
namespace SDLPos_DataClasses { }
namespace StandalonePOS.Controllers.EPayment { }
