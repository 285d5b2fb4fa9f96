/*
 * Shows one machine's maintenance records as rows, filtered by a chosen maintenance type.
 * Initialize loads the records newest first and builds the filter list, which always begins with
 * an "All" item whose type id is null. It keeps the earlier choice where that type still exists
 * and then calls ApplyFilter. ApplyFilter rebuilds MaintenanceRecords from the cached _allRecords,
 * so switching filters reads no store. SelectedRecord only forwards a tapped row to the edit page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords
{
    /// <summary>
    /// The maintenance log of the active machine, newest first, filtered by the maintenance type
    /// picked in the filter panel ("All" shows every record). Tapping a record opens it for editing.
    /// </summary>
    public class MaintenanceRecordsViewModel : BaseViewModel
    {
        readonly IMyMaintenanceRecordsStore _myMaintenanceRecordsStore;
        readonly IMaintenanceTypeStore _maintenanceTypeStore;
        readonly IActiveEquipmentHelper _activeEquipmentHelper;

        /// <summary>
        /// Holds every record of the machine in display order and is the source each ApplyFilter
        /// call filters; only Initialize sets it.
        /// </summary>
        List<MyMaintenanceRecords> _allRecords = new List<MyMaintenanceRecords>();
        ObservableCollection<MaintenanceRecordRow> _maintenanceRecords = new ObservableCollection<MaintenanceRecordRow>();
        ObservableCollection<MaintenanceFilterItem> _filterItems = new ObservableCollection<MaintenanceFilterItem>();
        MaintenanceFilterItem _selectedFilter;
        bool _filterShowing;
        /// <summary>
        /// Image name bound to the filter panel's arrow; this view model only holds it.
        /// </summary>
        string _arrowDirection = "arrow_black_down";

        public MaintenanceRecordsViewModel(IMyMaintenanceRecordsStore myMaintenanceRecordsStore, IMaintenanceTypeStore maintenanceTypeStore, IActiveEquipmentHelper activeEquipmentHelper)
        {
            _myMaintenanceRecordsStore = myMaintenanceRecordsStore;
            _maintenanceTypeStore = maintenanceTypeStore;
            _activeEquipmentHelper = activeEquipmentHelper;
        }

        public ObservableCollection<MaintenanceRecordRow> MaintenanceRecords
        {
            get { return _maintenanceRecords; }
            set { _maintenanceRecords = value; OnPropertyChanged(nameof(MaintenanceRecords)); }
        }

        public ObservableCollection<MaintenanceFilterItem> FilterItems
        {
            get { return _filterItems; }
            set { _filterItems = value; OnPropertyChanged(nameof(FilterItems)); }
        }

        /// <summary>The filter in force; setting it shows only that type's records.</summary>
        public MaintenanceFilterItem SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                // A null is ignored, so clearing the picker's selection keeps the last filter in
                // force.
                if (value == null)
                    return;
                _selectedFilter = value;
                OnPropertyChanged(nameof(SelectedFilter));
                OnPropertyChanged(nameof(FilterText));
                ApplyFilter();
            }
        }

        /// <summary>
        /// Before Initialize picks a filter, the label falls back to the translated "All" text.
        /// </summary>
        public string FilterText => _selectedFilter?.MaintenanceType ?? Globalization.Translate("MaintRecPage_AllFIlterText");

        public bool FilterShowing
        {
            get { return _filterShowing; }
            set { _filterShowing = value; OnPropertyChanged(nameof(FilterShowing)); }
        }

        public string ArrowDirection
        {
            get { return _arrowDirection; }
            set { _arrowDirection = value; OnPropertyChanged(nameof(ArrowDirection)); }
        }

        /// <summary>Set by the list when a row is tapped: opens that record's edit page.</summary>
        public MaintenanceRecordRow SelectedRecord
        {
            // Always reports no selection, so no row stays highlighted and tapping the same row
            // again sets this property again.
            get { return null; }
            set
            {
                // Raising the change makes the list read back the null from the getter.
                OnPropertyChanged(nameof(SelectedRecord));
                if (value != null)
                    NavigationService.CurrentNavigation.PushAsync(new EditMaintenanceRecordPage(value.Record));
            }
        }

        /// <summary>Loads the active machine's records and its maintenance types (the filter's rows).</summary>
        public async Task Initialize()
        {
            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            // With no active machine, or one without an id, the list is empty and the filter holds
            // only "All".
            if (equipment?.Id == null)
            {
                _allRecords = new List<MyMaintenanceRecords>();
                FilterItems = new ObservableCollection<MaintenanceFilterItem> { new MaintenanceFilterItem() };
            }
            else
            {
                // Sorted once here, newest DateEntered first and the higher HoursRecorded first
                // among equal dates; ApplyFilter keeps this order.
                _allRecords = (await _myMaintenanceRecordsStore.GetItemsByMyEquipmentIdAsync(equipment.Id))
                    .OrderByDescending(x => x.DateEntered).ThenByDescending(x => x.HoursRecorded).ToList();
                // Types are looked up by the machine's EquipmentId, while its records are looked
                // up by its own Id.
                var types = await _maintenanceTypeStore.GetMaintenanceTypeByEquipmentId(equipment.EquipmentId);
                // "All" leads the list, followed by the types in ItemOrder; for example, ItemOrder
                // values 2, 1, 3 give All, then the types ordered 1, 2, 3.
                var items = new List<MaintenanceFilterItem> { new MaintenanceFilterItem() };
                items.AddRange(types.OrderBy(x => x.ItemOrder).Select(x => new MaintenanceFilterItem(x)));
                FilterItems = new ObservableCollection<MaintenanceFilterItem>(items);
            }

            // The filter picked before stays in force when the page comes back.
            _selectedFilter = FilterItems.FirstOrDefault(x => x.MaintenanceTypeId == _selectedFilter?.MaintenanceTypeId) ?? FilterItems.First();
            // The backing field is set directly, which skips the setter's null guard and its own
            // ApplyFilter call; the notifications and the filtering are done here once.
            OnPropertyChanged(nameof(SelectedFilter));
            OnPropertyChanged(nameof(FilterText));
            ApplyFilter();
        }

        void ApplyFilter()
        {
            // A null id belongs to "All" and keeps every record; otherwise only records with an
            // equal MaintenanceTypeId stay. For example, id "B" over records typed A, B, B keeps
            // two rows.
            var typeId = _selectedFilter?.MaintenanceTypeId;
            MaintenanceRecords = new ObservableCollection<MaintenanceRecordRow>(_allRecords
                .Where(x => typeId == null || x.MaintenanceTypeId == typeId)
                .Select(x => new MaintenanceRecordRow(x)));
        }
    }

    /// <summary>One row of the maintenance log.</summary>
    public class MaintenanceRecordRow
    {
        public MaintenanceRecordRow(MyMaintenanceRecords record)
        {
            Record = record;
        }

        public MyMaintenanceRecords Record { get; }
        public MaintenanceType MaintenanceType => Record.MaintenanceType;
        public double HoursRecorded => Record.HoursRecorded;
        public System.DateTimeOffset? DateEntered => Record.DateEntered;
        public string DropdownImage => "arrow_black_right.png";
    }

    /// <summary>One row of a maintenance-type filter or picker: "All" (no type), or a type.</summary>
    public class MaintenanceFilterItem
    {
        public MaintenanceFilterItem()
        {
            // Leaves the type id null and IsMaintType false; this is the "All" item that
            // ApplyFilter treats as no filter.
            MaintenanceType = Globalization.Translate("MaintRecPage_AllFIlterText");
        }

        public MaintenanceFilterItem(MaintenanceType type)
        {
            MaintenanceTypeId = type.Id;
            MaintenanceType = Globalization.Translate(type.MaintenanceNameKey);
            // The icon file comes from the lower-cased name key; for example, "Oil_Filter" gives
            // "oil_filter_icon.png", and a null key gives "_icon.png".
            IconSource = type.MaintenanceNameKey?.ToLowerInvariant() + "_icon.png";
            IsMaintType = true;
        }

        public string MaintenanceTypeId { get; }
        public string MaintenanceType { get; }
        public string IconSource { get; }
        public bool IsMaintType { get; }
        /// <summary>The record the row stands for, in the details page's picker.</summary>
        public MyMaintenanceRecords Record { get; set; }
    }
}
