/*
 * Backs a screen that edits or deletes one maintenance record through an injected store.
 * Initialize must run first: both commands act on the record it stores, and it copies the record's
 * description into RecordText for the view to edit. The update path checks that text, writes it
 * onto the stored record and saves it. The delete path asks for confirmation first. Both disable
 * the buttons while they run and show a loading dialog around the store call, and on success they
 * show a toast and pop the current page.
 */
using System;
using System.Windows.Input;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords
{
    public class EditMaintenanceRecordViewModel : BaseViewModel
    {
        string _recordErrorText;
        bool _recordErrorTextVisibility;
        /// <summary>
        /// The record given to Initialize; UpdateRecord and DeleteRecord read it, so a command run
        /// before Initialize has no record to work on.
        /// </summary>
        MyMaintenanceRecords _currentRecord;
        string _recordText;
        /// <summary>
        /// Both button flags start true, so the buttons work until a command disables them.
        /// </summary>
        bool _updateRecordButtonEnabled = true;
        bool _deleteRecordButtonEnabled = true;

        readonly IMyMaintenanceRecordsStore _myMaintenanceRecordsStore;

        public bool UpdateRecordButtonEnabled
        {
            get { return _updateRecordButtonEnabled; }
            set
            {
                _updateRecordButtonEnabled = value;
                OnPropertyChanged(nameof(UpdateRecordButtonEnabled));
            }
        }

        public bool DeleteRecordButtonEnabled
        {
            get { return _deleteRecordButtonEnabled; }
            set
            {
                _deleteRecordButtonEnabled = value;
                OnPropertyChanged(nameof(DeleteRecordButtonEnabled));
            }
        }

        public string RecordErrorText
        {
            get { return _recordErrorText; }
            set
            {
                _recordErrorText = value;
                OnPropertyChanged(nameof(RecordErrorText));
            }
        }

        public bool RecordErrorTextVisibility
        {
            get { return _recordErrorTextVisibility; }
            set
            {
                _recordErrorTextVisibility = value;
                OnPropertyChanged(nameof(RecordErrorTextVisibility));
            }
        }

        public MyMaintenanceRecords CurrentRecord
        {
            get { return _currentRecord; }
            set
            {
                _currentRecord = value;
                OnPropertyChanged(nameof(CurrentRecord));
            }
        }

        public string RecordText
        {
            get { return _recordText; }
            set
            {
                _recordText = value;
                OnPropertyChanged(nameof(RecordText));
            }
        }

        public ICommand DeleteRecordCommand { get; }
        public ICommand UpdateRecordCommand { get; }

        public EditMaintenanceRecordViewModel(IMyMaintenanceRecordsStore myMaintenanceRecordsStore)
        {
            _myMaintenanceRecordsStore = myMaintenanceRecordsStore;
            RecordErrorText = string.Empty;

            // The async lambdas return void to Command; DeleteRecord and UpdateRecord catch a
            // failing store call themselves.
            DeleteRecordCommand = new Command(async () => await DeleteRecord());
            UpdateRecordCommand = new Command(async () => await UpdateRecord());
        }

        public void Initialize(MyMaintenanceRecords record)
        {
            // This sets the backing field directly, so no CurrentRecord change notification is
            // raised here; only RecordText notifies the view.
            _currentRecord = record;
            RecordText = record.Description;
        }

        /// <summary>
        /// Any exception from the store passes straight up to the try block in UpdateRecord.
        /// </summary>
        async System.Threading.Tasks.Task UpdateCustomMaintenance(MyMaintenanceRecords record)
        {
            await _myMaintenanceRecordsStore.UpdateAsync(record);
        }

        /// <summary>
        /// Any exception from RemoveAsync passes up to the try block in DeleteRecord.
        /// </summary>
        async System.Threading.Tasks.Task DeleteCustomMaintenance(MyMaintenanceRecords record)
        {
            await _myMaintenanceRecordsStore.RemoveAsync(record);
        }

        async System.Threading.Tasks.Task DeleteRecord()
        {
            // The buttons are disabled before the confirmation alert awaits, so another tap can't
            // start a second delete or update while the alert is open.
            DisableButtons();

            bool result = await ConfirmAlert(Globalization.Translate("Button_Confirm"), Globalization.Translate("EditMaintRec_ConfirmDeleteRec"), Globalization.Translate("Common_Okay"), Globalization.Translate("Button_Cancel"));

            // On cancel the record is left untouched and both buttons come back.
            if (result == false)
            {
                EnableButtons();
                return;
            }

            ShowLoadingDialog();
            // As with saving, a failing RemoveAsync hides the loading dialog and gives the buttons
            // back, and the screen stays.
            try
            {
                await DeleteCustomMaintenance(_currentRecord);
            }
            catch (Exception)
            {
                EnableButtons();
                return;
            }
            finally
            {
                HideLoadingDialog();
            }

            // This is reached only after RemoveAsync succeeds, because the catch block returns
            // early.
            DisplayToast(Plugin.Toasts.ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate("EditMaintRec_RecDeleted"));

            await NavigationService.CurrentNavigation.PopAsync();
        }

        async System.Threading.Tasks.Task UpdateRecord()
        {
            DisableButtons();

            // Only null or empty text is rejected; whitespace such as "   " passes and is saved.
            if (string.IsNullOrEmpty(RecordText))
            {
                RecordErrorText = Globalization.Translate("EditMaintRec_NoText");
                RecordErrorTextVisibility = true;
                EnableButtons();
                return;
            }

            // A passing save clears any earlier error, so a message from a previous empty attempt
            // disappears.
            RecordErrorText = string.Empty;
            RecordErrorTextVisibility = false;

            // The description is written onto the record before the save. If UpdateAsync then
            // throws, the in-memory record keeps the new text even though the store call failed.
            _currentRecord.Description = RecordText;

            ShowLoadingDialog();
            // If UpdateAsync throws, the loading dialog hides and the buttons come back.
            try
            {
                await UpdateCustomMaintenance(_currentRecord);
            }
            catch (Exception)
            {
                EnableButtons();
                return;
            }
            finally
            {
                HideLoadingDialog();
            }

            DisplayToast(Plugin.Toasts.ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate("EditMaintRec_RecUpdated"));

            await NavigationService.CurrentNavigation.PopAsync();
        }

        /// <summary>
        /// Every early return and every failure path calls this, so the buttons are never left
        /// disabled while the page stays open.
        /// </summary>
        void EnableButtons()
        {
            UpdateRecordButtonEnabled = true;
            DeleteRecordButtonEnabled = true;
        }

        /// <summary>
        /// Each setter raises its own change notification, so the view greys out both buttons at
        /// once.
        /// </summary>
        void DisableButtons()
        {
            UpdateRecordButtonEnabled = false;
            DeleteRecordButtonEnabled = false;
        }

    }
}
