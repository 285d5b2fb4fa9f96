namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// The signed-in user's profile; its Id is the user id.
    /// </summary>
    public class UserProfile : BaseAzureModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PostalCode { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }
    }
}
