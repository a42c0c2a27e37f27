/*
 * Host-side control: clear all registered site lists, or finish the current one.
 */
namespace Rendario.Types.Services.HostAccess
{
	public interface IManager
	{
		void ResetLists();

		void FinalizeCurrentSiteListStatus();
	}
}
