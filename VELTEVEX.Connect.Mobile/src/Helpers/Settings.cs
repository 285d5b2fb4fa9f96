/*
 * Static, typed wrapper over the Plugin.Settings key-value store. Each property reads its value
 * under a fixed key, falling back to a per-setting default when nothing is stored, and writes back
 * under the same key. No state is held in this class: every get and set goes to
 * CrossSettings.Current, so all callers see the same stored values. DeleteSettings clears the
 * sign-in, equipment and upgrade flags but leaves the legacy device values in place.
 */
using System;

namespace VELTEVEX.Connect.Mobile.Helpers {

	public static class Settings {
		/// <summary>
		/// These strings are the keys under which values are stored, so renaming one leaves the old
		/// value unreachable and the property reads its default instead.
		/// </summary>
		private const string AcceptedTOUKey = "acceptedTOU";
		private const string TouWrittenToDbKey = "TouWrittenToDb";

		private const string ActiveEquipmentIdKey = "ActiveEquipmentIdKey";
		private const string ActiveEquipmentRegisteredKey = "activeEquipmentRegistered";

		private const string AcceptedOperatorManualTermsKey = "AcceptedOperatorManualTermsKey";

		/// <summary>
		/// DeleteSettings leaves the values stored under the nick, name, ID, serial, model, model
		/// archive, oil change and hours keys unchanged; of the legacy keys it resets only the
		/// three upgrade flags.
		/// </summary>
		private const string LegacyDeviceNickKey = "deviceNick";
		private const string LegacyDeviceNameKey = "deviceName";
		private const string LegacyDeviceIdKey = "deviceID";
		private const string LegacyDeviceSerialKey = "deviceSerial";
		private const string LegacyDeviceModelKey = "deviceModel";
		private const string LegacyDeviceModelArchiveKey = "deviceModelArchive";
		private const string LegacyFirstOilChangeKey = "firstOilChange";
		private const string LegacyDeviceHoursKey = "deviceHours";
		private const string LegacyUpgradeInProgressKey = "legacyUpgradeInProgress";
		private const string LegacyUpgradeCompleteKey = "legacyUpgradeComplete";
		private const string LegacyUpgradeImportMaintenanceRecordsKey = "legacyUpgradeImportMaintenanceRecords";

		private const string InitialSyncCompleteKey = "initialSyncComplete";
		/// <summary>
		/// Resolved on every access rather than cached, so each property call goes through whatever
		/// instance the plugin currently exposes.
		/// </summary>
		private static Plugin.Settings.Abstractions.ISettings AppSettings {
			get {
				return Plugin.Settings.CrossSettings.Current;
			}
		}

		#region Setting Constants

		/// <summary>
		/// The getters pass these as fallbacks, so they are what a property reads when its key has
		/// no stored value.
		/// </summary>
		private static readonly DateTime? AcceptedTOUDefault = default(DateTime?);
		private static readonly bool TouWrittenToDbDefault = false;

		private static readonly string ActiveEquipmentIdDefault = "";
		private static readonly bool ActiveEquipmentRegisteredDefault = false;

		private static readonly string LegacyDeviceNickDefault = "";
		private static readonly string LegacyDeviceNameDefault = "";
		private static readonly string LegacyDeviceIdDefault = "";
		private static readonly string LegacyDeviceSerialDefault = "";
		private static readonly int LegacyDeviceModelDefault = 0;
		private static readonly int LegacyDeviceModelArchiveDefault = 0;
		private static readonly bool LegacyFirstOilChangeDefault = false;
		private static readonly float LegacyDeviceHoursDefault = 0;
		private static readonly bool LegacyUpgradeInProgressDefault = false;
		private static readonly bool LegacyUpgradeCompleteDefault = false;
		private static readonly bool LegacyUpgradeImportMaintenanceRecordsDefault = false;

		private static readonly bool InitialSyncCompleteDefault = false;

		#endregion

		#region Setting Properties
		public static string AcceptedOperatorManualTerms {
			// This getter takes an inline null default rather than a field, so an unset value
			// reads as null instead of an empty string.
			get { return AppSettings.GetValueOrDefault<string>(AcceptedOperatorManualTermsKey, null); }
			set { AppSettings.AddOrUpdateValue(AcceptedOperatorManualTermsKey, value); }
		}

		/// <summary>
		/// Nullable, so an unset acceptance reads as null; DeleteSettings writes null back to clear
		/// it.
		/// </summary>
		public static DateTime? AcceptedTOU {
			get { return AppSettings.GetValueOrDefault(AcceptedTOUKey, AcceptedTOUDefault); }
			set { AppSettings.AddOrUpdateValue(AcceptedTOUKey, value); }
		}

		public static bool TouWrittenToDb {
			get { return AppSettings.GetValueOrDefault(TouWrittenToDbKey, TouWrittenToDbDefault); }
			set { AppSettings.AddOrUpdateValue(TouWrittenToDbKey, value); }
		}

		/// <summary>
		/// An empty string, not null, means no active equipment; DeleteSettings writes string.Empty
		/// to match this default.
		/// </summary>
		public static string ActiveEquipmentId {
			get { return AppSettings.GetValueOrDefault(ActiveEquipmentIdKey, ActiveEquipmentIdDefault); }
			set { AppSettings.AddOrUpdateValue(ActiveEquipmentIdKey, value); }
		}

		public static bool ActiveEquipmentRegistered {
			get { return AppSettings.GetValueOrDefault(ActiveEquipmentRegisteredKey, ActiveEquipmentRegisteredDefault); }
			set { AppSettings.AddOrUpdateValue(ActiveEquipmentRegisteredKey, value); }
		}

		public static string LegacyDeviceNickname {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceNickKey, LegacyDeviceNickDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceNickKey, value); }
		}

		public static string LegacyDeviceName {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceNameKey, LegacyDeviceNameDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceNameKey, value); }
		}

		public static string LegacyDeviceId {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceIdKey, LegacyDeviceIdDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceIdKey, value); }
		}

		public static string LegacyDeviceSerial {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceSerialKey, LegacyDeviceSerialDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceSerialKey, value); }
		}

		public static int LegacyDeviceModel {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceModelKey, LegacyDeviceModelDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceModelKey, value); }
		}

		public static int LegacyDeviceModelArchive {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceModelArchiveKey, LegacyDeviceModelArchiveDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceModelArchiveKey, value); }
		}

		public static bool LegacyFirstOilChange {
			get { return AppSettings.GetValueOrDefault(LegacyFirstOilChangeKey, LegacyFirstOilChangeDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyFirstOilChangeKey, value); }
		}

		/// <summary>
		/// Stored as float, so written hours are kept at single precision.
		/// </summary>
		public static float LegacyDeviceHours {
			get { return AppSettings.GetValueOrDefault(LegacyDeviceHoursKey, LegacyDeviceHoursDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyDeviceHoursKey, value); }
		}

		public static bool LegacyUpgradeComplete {
			get { return AppSettings.GetValueOrDefault(LegacyUpgradeCompleteKey, LegacyUpgradeCompleteDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyUpgradeCompleteKey, value); }
		}
		public static bool LegacyUpgradeInProgress {
			get { return AppSettings.GetValueOrDefault(LegacyUpgradeInProgressKey, LegacyUpgradeInProgressDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyUpgradeInProgressKey, value); }
		}

		public static bool LegacyUpgradeImportMaintenanceRecords {
			get { return AppSettings.GetValueOrDefault(LegacyUpgradeImportMaintenanceRecordsKey, LegacyUpgradeImportMaintenanceRecordsDefault); }
			set { AppSettings.AddOrUpdateValue(LegacyUpgradeImportMaintenanceRecordsKey, value); }
		}

		public static bool InitialSyncComplete { 
			get { return AppSettings.GetValueOrDefault(InitialSyncCompleteKey, InitialSyncCompleteDefault); }
			set { AppSettings.AddOrUpdateValue(InitialSyncCompleteKey, value); }
		}
		#endregion

		/// <summary>
		/// Resets nine settings by writing their cleared values through the setters, so later reads
		/// return the same values as the defaults. The legacy device name, nick, ID, serial, model,
		/// model archive, first oil change and hours values are left as they were.
		/// </summary>
		public static void DeleteSettings() {
			TouWrittenToDb = false;
			AcceptedTOU = null;
			ActiveEquipmentId = string.Empty;
			ActiveEquipmentRegistered = false;
			AcceptedOperatorManualTerms = null;
			LegacyUpgradeComplete = false;
			LegacyUpgradeInProgress = false;
			LegacyUpgradeImportMaintenanceRecords = false;
			InitialSyncComplete = false;
		}
	}
}
