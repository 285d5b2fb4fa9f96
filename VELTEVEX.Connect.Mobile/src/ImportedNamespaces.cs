// Namespaces that the code imports; nothing of theirs is called, so they are declared empty.
namespace VELTEVEX.Connect.Mobile.Services.Interfaces { }
namespace VELTEVEX.Connect.Mobile.Models.Queries { }
namespace VELTEVEX.Connect.Mobile.Models.KeyValue { }
