/*
 * A store of Brand rows that declares no members beyond IBaseStore<Brand>.
 */
using VELTEVEX.Connect.Mobile.Models;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	public interface IBrandStore : IBaseStore<Brand>
	{
	}
}
