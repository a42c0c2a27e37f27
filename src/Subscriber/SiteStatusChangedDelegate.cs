/*
 * Event signature and payload for a site's state change; it derives from ProcessingSiteListArgs,
 * so the owning list comes in the inherited field.
 */
namespace Rendario.Types.Services.Subscriber
{
	public delegate void SiteStatusChangedDelegate(
		object sender, SiteStatusChangedArgs args);

	public class SiteStatusChangedArgs : ProcessingSiteListArgs
	{
		public SiteStatus SiteStatus;

		public SiteStateBase NewStatus;

		public SiteStatusChangedArgs(
			SiteListStatus siteListStatus,
			SiteStatus siteStatus,
			SiteStateBase newStatus) :
			base(siteListStatus)
		{
			this.SiteStatus = siteStatus;
			this.NewStatus = newStatus;
		}
	}
}
