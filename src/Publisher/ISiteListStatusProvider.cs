/*
 * Publisher-side contract for registering, renaming, looking up and starting named SiteListStatus
 * lists, and for exposing the list being processed.
 */
namespace Rendario.Types.Services.Publisher
{
	public interface ISiteListStatusProvider
	{
		SiteListStatus CurrentSiteListStatus { get; }

		void AddSiteListStatus(string name, SiteListStatus slStatus);

		void ProcessSiteListStatus(SiteListStatus slStatus);

		bool SiteListStatusExists(string name);

		void RenameSiteListStatus(string oldName, string newName);

		SiteListStatus GetSiteListStatus(string name);
	}
}
