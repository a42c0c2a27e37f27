using Rendario.Types.Services.Subscriber;

namespace Rendario.Types.Services
{
	public delegate void SiteBlockStatusUpdatedDelegate(
		object sender, SiteBlockStatusUpdatedArgs args);

	/// <summary>
	/// Raised by a list, as sender, when a block of one of its sites is reported; it carries the
	/// same fields as the manager's SiteBlockStatusChangedArgs.
	/// </summary>
	public class SiteBlockStatusUpdatedArgs : SiteBlockStatusChangedArgs
	{
		public SiteBlockStatusUpdatedArgs(
			SiteStatus siteStatus,
			string blockName,
			SiteBlockStatusState newState,
			SiteListStatus siteListStatus) :
			base(siteStatus, blockName, newState, siteListStatus)
		{
		}
	}
}
