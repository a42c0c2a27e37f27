/*
 * Event signature and EventArgs payload for one block within a site changing state, carrying the
 * site, the block's name, its new state and the owning site list.
 */
using System;

namespace Rendario.Types.Services.Subscriber
{
	public delegate void SiteBlockStatusChangedDelegate(
		object sender, SiteBlockStatusChangedArgs args);

	public class SiteBlockStatusChangedArgs : EventArgs
	{
		public SiteStatus SiteStatus;

		public string BlockName;

		public SiteBlockStatusState NewState;

		public SiteListStatus SiteListStatus;

		public SiteBlockStatusChangedArgs(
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
