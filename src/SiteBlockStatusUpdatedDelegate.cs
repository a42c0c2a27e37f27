namespace Rendario.Types.Services
{
	public delegate void SiteBlockStatusUpdatedDelegate(
		object sender, SiteBlockStatusUpdatedArgs args);

	/// <summary>
	/// Raised by a list, as sender, when a block of one of its sites is reported.
	/// </summary>
	public class SiteBlockStatusUpdatedArgs
	{
		public SiteStatus SiteStatus;

		public string BlockName;

		public SiteBlockStatusState NewState;

		public SiteListStatus SiteListStatus;

		public SiteBlockStatusUpdatedArgs(
			SiteStatus siteStatus,
			string blockName,
			SiteBlockStatusState newState,
			SiteListStatus siteListStatus)
		{
			this.SiteStatus = siteStatus;
			this.BlockName = blockName;
			this.NewState = newState;
			this.SiteListStatus = siteListStatus;
		}
	}
}
