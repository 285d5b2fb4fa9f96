// Types that the start path names (menu targets, message senders, pages it pushes) whose own
// files do not build yet. Each stands here, empty, only so the start path builds; the issue
// named beside it includes the real files in the csproj and deletes the line here.
using System.Collections.ObjectModel;
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    public class EquipmentProfileViewModel : BaseViewModel { }                     // G
}

