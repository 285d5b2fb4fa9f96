/*
 * A store of user profiles that declares no members beyond IBaseStore<UserProfile>.
 */
using VELTEVEX.Connect.Mobile.Models;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	public interface IUserProfileStore : IBaseStore<UserProfile>
	{
	}
}
