// Types that the start path names (menu targets, message senders, pages it pushes) whose own
// files do not build yet. Each stands here, empty, only so the start path builds; the issue
// named beside it includes the real files in the csproj and deletes the line here.
using System.Collections.ObjectModel;
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public class UpgradePage : BasePage { }                                        // M
    public class BleScanPage : BasePage                                            // E
    {
        public BleScanPage(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment, bool isAfterMarketBle) { }
        public BleScanPage() { }
    }
}

namespace VELTEVEX.PelvoTia.Mobile.Views.OperatorManual
{
    public class OperatorManualPage : BasePage { }                                 // K
}

namespace VELTEVEX.PelvoTia.Mobile.Views.ProductRegistration
{
    public class ProductRegistrationPage : BasePage { }                            // K
}

namespace VELTEVEX.PelvoTia.Mobile.Views.User
{
    public class UserProfilePage : BasePage { }                                    // K
}

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
    public class DiyPage : BasePage                                                // I
    {
        public DiyPage(MaintenanceType maintenanceType, Equipment activeEquipment) { }
    }
}

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    public class DiyVideoWebView : WebView { }                                     // I
    public class PartsShoppingCartWebView : WebView { }                            // I
    public class ProductRegistrationWebView : WebView { }                          // K
}

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    public class BleConnectionViewModel : BaseViewModel { }                        // E
}

