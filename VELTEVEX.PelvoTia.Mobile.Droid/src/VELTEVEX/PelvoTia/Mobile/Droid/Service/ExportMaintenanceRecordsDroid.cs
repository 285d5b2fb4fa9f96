/*
 * Sends the maintenance records out of the app in one of two ways. Print finds the native web view
 * behind the Forms view and passes its print adapter to the system print manager. Email writes
 * each record as one text line and starts a send intent. Both depend on MainActivity.Current being
 * set.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.Print;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service.ExportMaintRecordsService;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Prints the records' web view with the system print service, or hands the records to an
    /// e-mail app as plain text.
    /// </summary>
    public class ExportMaintenanceRecordsDroid : IExportMaintenanceRecords
    {
        private const string DocumentName = "Maintenance Records";

        public void Print(Xamarin.Forms.WebView viewToPrint)
        {
            var renderer = Platform.GetRenderer(viewToPrint) ?? Platform.CreateRendererWithContext(viewToPrint, MainActivity.Current);
            // The renderer's view is a container, and the native web view is taken as its first
            // child. Nothing is printed when that child is missing or is not a web view.
            var droidViewToPrint = (renderer?.View as Android.Views.ViewGroup)?.GetChildAt(0) as Android.Webkit.WebView;
            if (droidViewToPrint != null)
            {
                var printManager = (PrintManager)MainActivity.Current.GetSystemService(Context.PrintService);
                printManager.Print(DocumentName, droidViewToPrint.CreatePrintDocumentAdapter(DocumentName), null);
            }
        }

        public void Email(ObservableCollection<MyMaintenanceRecords> maintRecords)
        {
            // Each record becomes the short date, the type name, the hours with " h" and the
            // description, separated by two spaces. TrimEnd removes the trailing spaces when the
            // description is empty, and a null maintenance type leaves its slot blank.
            var body = string.Join("\n", maintRecords.Select(r =>
                string.Format("{0:d}  {1}  {2} h  {3}", r.DateEntered, r.MaintenanceType?.MaintenanceName, r.HoursRecorded, r.Description).TrimEnd()));
            var email = new Intent(Intent.ActionSend);
            email.SetType("message/rfc822");
            email.PutExtra(Intent.ExtraSubject, DocumentName);
            email.PutExtra(Intent.ExtraText, body);
            MainActivity.Current.StartActivity(email);
        }
    }
}
