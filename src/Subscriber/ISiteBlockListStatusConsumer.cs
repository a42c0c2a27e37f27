/*
 * Adds a per-block state change event to the site-list consumer contract.
 */
namespace Rendario.Types.Services.Subscriber
{
	public interface ISiteBlockListStatusConsumer : ISiteListStatusConsumer
	{
		event SiteBlockStatusChangedDelegate SiteBlockStatusChanged;
	}
}
