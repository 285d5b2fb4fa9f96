using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The list of the user's machines on My Equipment.
    /// </summary>
    public class ListViewEquipment : ListView
    {
    }
}
