/*
 * Contract for exporting maintenance records: printing takes an already rendered WebView, while
 * emailing takes the record collection.
 */
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace VELTEVEX.Connect.Mobile.Service.ExportMaintRecordsService
{
    public interface IExportMaintenanceRecords
    {
        void Print(WebView viewToPrint);

        void Email(ObservableCollection<MyMaintenanceRecords> maintRecords);
    }
}
