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
        Test,
        // The names the menus and view models pass, appended with the value of the member they
        // stand for, so the values above do not move.
        Locate = ServiceCenters,
        FAQ = Faqs,
        Email = CustomerService,
        ManageEquipment = MyEquipment,
        MyEquipmentNav = MyEquipment,
        Profile = UserProfile,
        Operator_Manual = OperatorManual,
        ManualPDF = OperatorManual,
        Home = Dashboard,
        CubHome = Dashboard,
        Equipment = Dashboard
}
}
