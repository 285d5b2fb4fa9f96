namespace VELTEVEX.Connect.Mobile.Models {
	/// <summary>
	/// Members take implicit values from 0 in order, so inserting one shifts every later value.
	/// </summary>
	public enum MenuType {
		Dashboard,
        MaintenanceRecords,
        OperatorManual,
        ServiceCenters,
        ProductRegistration,
        Faqs,
        MyEquipment,
        Login,
        Logout,
        UserProfile,
        CustomerService,
        Accessories,
        UserFeedback,
        Test
}
}
