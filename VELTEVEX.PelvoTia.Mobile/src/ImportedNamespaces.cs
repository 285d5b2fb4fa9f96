// Namespaces that the code imports; nothing of theirs is called, so they are declared empty.
namespace VELTEVEX.PelvoTia.Mobile.ViewModels.EquipmentList { }
namespace VELTEVEX.Connect.Mobile.Shared { }
namespace VELTEVEX.Connect.Mobile.ViewModels { }
namespace VELTEVEX.PelvoTia.Mobile.Resources { }
namespace VELTEVEX.PelvoTia.Mobile.Resx { }
namespace VELTEVEX.PelvoTia.Mobile.Views.MyWork { }
namespace VELTEVEX.PelvoTia.Mobile.Services.UserDialogsService { }
namespace VELTEVEX.PelvoTia.Mobile.Utilities { }
namespace VELTEVEX.PelvoTia.Core.Utilities { }
namespace VELTEVEX.PelvoTia.Mobile.Helpers { }
namespace VELTEVEX.PelvoTia.Mobile.ViewModels.Base { }
