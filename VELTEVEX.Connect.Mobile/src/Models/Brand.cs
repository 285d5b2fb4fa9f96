/*
 * A brand row carrying only BaseAzureModel's id and system columns.
 */
namespace VELTEVEX.Connect.Mobile.Models
{
    public class Brand : BaseAzureModel
    {
    }
}
