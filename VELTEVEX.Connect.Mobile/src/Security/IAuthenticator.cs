/*
 * Async login, logout and cached-token loading, with the resulting user ID, token and
 * authenticated flag.
 */
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Security {
	public interface IAuthenticator {
		bool IsAuthenticated { get; }

		Task LoginAsync();

		Task LogoutAsync();

		Task LoadCachedTokenAsync();

		string UserId { get; }

		string AuthenticationToken { get; }

	}
}
