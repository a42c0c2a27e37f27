/*
 * Event signature and payload naming which SiteListStatus is about to be processed.
 */
namespace Rendario.Types.Services.Subscriber
{
	public delegate void ProcessingSiteListDelegate(object sender, ProcessingSiteListArgs args);

	public class ProcessingSiteListArgs
	{
		public SiteListStatus SiteListStatus;

		public ProcessingSiteListArgs(SiteListStatus siteListStatus)
		{
			this.SiteListStatus = siteListStatus;
		}
	}
}
