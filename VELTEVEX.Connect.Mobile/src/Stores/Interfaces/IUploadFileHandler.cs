namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	/// <summary>
	/// Handles the upload of files attached to synced items (named by MyEquipmentStore; no member is called).
	/// </summary>
	public interface IUploadFileHandler
	{
	}
}
