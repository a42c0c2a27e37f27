using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Rendario.Types.Services
{
	/// <summary>
	/// The sites of one pass. Raises an event, with itself as sender, for each site and block
	/// update.
	/// </summary>
	public class SiteListStatus
	{
		private readonly List<SiteStatus> _sites = new List<SiteStatus>();

		/// <summary>
		/// Runs from the first site update to Finish.
		/// </summary>
		private readonly Stopwatch _duration = new Stopwatch();

		public event SiteStatusUpdatedDelegate SiteStatusUpdated;

		public event SiteBlockStatusUpdatedDelegate SiteBlockStatusUpdated;

		public int Count
		{
			get { return this._sites.Count; }
		}

		public int SuccessCount
		{
			get { return this._sites.FindAll(site => site.State is SucceededState).Count; }
		}

		public int FailedCount
		{
			get { return this._sites.FindAll(site => site.State is FailedState).Count; }
		}

		/// <summary>
		/// Zero before the first site update; up to now until Finish.
		/// </summary>
		public TimeSpan Duration
		{
			get { return this._duration.Elapsed; }
		}

		public SiteStatus AddSite(string name)
		{
			var site = new SiteStatus(name);
			this._sites.Add(site);
			return site;
		}

		public void UpdateSiteStatus(SiteStatus site, SiteStateBase newState)
		{
			if (!this._duration.IsRunning && this._duration.Elapsed == TimeSpan.Zero)
			{
				this._duration.Start();
			}

			site.State = newState;

			if (this.SiteStatusUpdated != null)
			{
				this.SiteStatusUpdated(this, new SiteStatusUpdatedArgs(site, newState));
			}
		}

		public void UpdateSiteBlockStatus(
			SiteStatus site, string blockName, SiteBlockStatusState newState)
		{
			if (this.SiteBlockStatusUpdated != null)
			{
				this.SiteBlockStatusUpdated(
					this, new SiteBlockStatusUpdatedArgs(site, blockName, newState, this));
			}
		}

		public void Finish()
		{
			this._duration.Stop();
		}
	}
}
