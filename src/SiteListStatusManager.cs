/*
 * Gathers named SiteListStatus lists into one progress view for subscribers. Publishers register
 * each list by name; the manager then hooks that list's site and block update events and raises
 * them again as consumer events, with itself as sender. Site timings between PreprocessingState
 * and a final state feed a rolling window of the last three durations, which EstimatedTimeLeft
 * uses to project remaining time and log a CSV row. Counts, elapsed time and yield are sums over
 * every registered list, read under the name dictionary's SyncRoot lock. A list must be added
 * before ProcessSiteListStatus or its events run, since both look up its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Rendario.Types.Services.HostAccess;
using Rendario.Types.Services.Publisher;
using Rendario.Types.Services.Subscriber;

namespace Rendario.Types.Services
{
	[Serializable()]
	public class SiteListStatusManager :
		ISiteListStatusProvider, ISiteBlockListStatusConsumer, IManager
	{
		/// <summary>
		/// Window size for the recent-site average.
		/// </summary>
		private const int N = 3;
		/// <summary>
		/// Name-to-list map; additions, removals and the aggregate sums lock on its SyncRoot.
		/// </summary>
		private readonly Dictionary<string, SiteListStatus> _statuses;

		/// <summary>
		/// Reverse map so an event's sender list can be turned back into its name for CurrentPass;
		/// Add and Rename keep it matched with _statuses.
		/// </summary>
		private readonly Dictionary<SiteListStatus, string> _statusNames;

		/// <summary>
		/// Backing delegates for the explicit interface events, null while nobody is subscribed.
		/// </summary>
		private ProcessingSiteListDelegate _processingSiteList;

		private SiteStatusChangedDelegate _siteStatusChanged;

		private SiteBlockStatusChangedDelegate _siteBlockStatusChanged;

		/// <summary>
		/// Set by ProcessSiteListStatus and null until then, which is why
		/// FinalizeCurrentSiteListStatus checks it.
		/// </summary>
		private SiteListStatus _currentSiteListStatus;

		/// <summary>
		/// Becomes true on any rename and is cleared only by ResetLists.
		/// </summary>
		private bool _countIsApproximate = false;

		private string _currentPass = string.Empty;

		/// <summary>
		/// One shared start time, overwritten each time any site enters PreprocessingState.
		/// </summary>
		private DateTime startSite;

		/// <summary>
		/// Holds at most N durations, oldest first.
		/// </summary>
		private readonly List<TimeSpan> lastNSites = new List<TimeSpan>();

		/// <summary>
		/// Set when a site finishes and cleared once EstimatedTimeLeft has logged a row, so each
		/// completion yields at most one row.
		/// </summary>
		private bool newStatus;

		private const string estimaterFile = "c:\\Estimate.csv";


		/// <summary>
		/// Recreates the estimate log with a header row; file errors are swallowed so construction
		/// still succeeds.
		/// </summary>
		public SiteListStatusManager()
		{
			this._statuses = new Dictionary<string, SiteListStatus>();
			this._statusNames = new Dictionary<SiteListStatus, string>();

			// write out a header to the file
			try
			{
				if (File.Exists(estimaterFile))
				{
					File.Delete(estimaterFile);
				}

				File.AppendAllText(estimaterFile, "Total,Processed,Current,Original Remaining,New Remaining,Original End Time,New End Time\n");
			}

			catch
			{
			}
		}

		/// <summary>
		/// Each raise helper checks for subscribers first, so raising with no handlers does
		/// nothing.
		/// </summary>
		private void OnProcessingSiteList(ProcessingSiteListArgs args)
		{
			if (this._processingSiteList != null)
			{
				this._processingSiteList(this, args);
			}
		}

		private void OnSiteStatusChanged(SiteStatusChangedArgs args)
		{
			if (this._siteStatusChanged != null)
			{
				this._siteStatusChanged(this, args);
			}
		}

		private void OnSiteBlockStatusChanged(SiteBlockStatusChangedArgs args)
		{
			if (this._siteBlockStatusChanged != null)
			{
				this._siteBlockStatusChanged(this, args);
			}
		}

		SiteListStatus ISiteListStatusProvider.CurrentSiteListStatus
		{
			get
			{
				return this._currentSiteListStatus;
			}
		}

		/// <summary>
		/// A duplicate name throws before any handlers are attached, so the rejected list never
		/// feeds events into this manager.
		/// </summary>
		void ISiteListStatusProvider.AddSiteListStatus(string name, SiteListStatus slStatus)
		{
			if (this._statuses.ContainsKey(name))
			{
				throw new ArgumentException(
					"A site list status already exists with that name.", "name");
			}

			slStatus.SiteStatusUpdated += this.SiteStatusUpdated;
			slStatus.SiteBlockStatusUpdated += this.SiteBlockStatusUpdated;

			lock (((ICollection)this._statuses).SyncRoot)
			{
				this._statuses[name] = slStatus;
			}

			this._statusNames[slStatus] = name;
		}

		/// <summary>
		/// The list must already be registered, or the name lookup throws KeyNotFoundException
		/// before the event is raised.
		/// </summary>
		void ISiteListStatusProvider.ProcessSiteListStatus(SiteListStatus slStatus)
		{
			this._currentSiteListStatus = slStatus;
			this._currentPass = this._statusNames[slStatus];

			this.OnProcessingSiteList(new ProcessingSiteListArgs(slStatus));
		}

		private void SiteStatusUpdated(object sender, SiteStatusUpdatedArgs args)
		{
			var siteListStatus = sender as SiteListStatus;

			this._currentPass = this._statusNames[siteListStatus];

			// if this is the preprocessing state, mark a start time
			if (args.NewState is PreprocessingState)
			{
				this.startSite = DateTime.Now;
			}

			// this is a final state, calculate the time for this site
			else if (args.NewState is FailedState || args.NewState is SucceededState)
			{
				this.newStatus = true;
				var currentSiteTime = DateTime.Now - this.startSite;

				this.lastNSites.Add(currentSiteTime);

				if (this.lastNSites.Count > SiteListStatusManager.N)
				{
					this.lastNSites.RemoveAt(0);
				}
			}

			this.OnSiteStatusChanged(new SiteStatusChangedArgs(
				siteListStatus, args.Status, args.NewState));
		}

		/// <summary>
		/// Forwards the block update unchanged apart from the sender, which becomes this manager.
		/// </summary>
		private void SiteBlockStatusUpdated(
			object sender, SiteBlockStatusUpdatedArgs args)
		{
			this.OnSiteBlockStatusChanged(new SiteBlockStatusChangedArgs(
				args.SiteStatus, args.BlockName, args.NewState, args.SiteListStatus));
		}

		bool ISiteListStatusProvider.SiteListStatusExists(string name)
		{
			return this._statuses.ContainsKey(name);
		}

		/// <summary>
		/// Renaming onto an existing name, including the same name, throws before anything changes;
		/// the list keeps its event subscriptions.
		/// </summary>
		void ISiteListStatusProvider.RenameSiteListStatus(string oldKey, string newKey)
		{
			if (this._statuses.ContainsKey(newKey))
			{
				throw new ArgumentException(
					"A site list status already exists with that name.", "newKey");
			}

			this._countIsApproximate = true;
			SiteListStatus localSlStatus = this._statuses[oldKey];

			lock (((ICollection)this._statuses).SyncRoot)
			{
				this._statuses.Remove(oldKey);
				this._statuses[newKey] = localSlStatus;
			}

			this._statusNames[localSlStatus] = newKey;
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing.
		/// </summary>
		SiteListStatus ISiteListStatusProvider.GetSiteListStatus(string name)
		{
			SiteListStatus status;
			this._statuses.TryGetValue(name, out status);
			return status;
		}

		event SiteBlockStatusChangedDelegate ISiteBlockListStatusConsumer.SiteBlockStatusChanged
		{
			add
			{
				this._siteBlockStatusChanged += value;
			}
			remove
			{
				this._siteBlockStatusChanged -= value;
			}
		}

		event ProcessingSiteListDelegate ISiteListStatusConsumer.ProcessingSiteList
		{
			add
			{
				this._processingSiteList += value;
			}
			remove
			{
				this._processingSiteList -= value;
			}
		}

		event SiteStatusChangedDelegate ISiteListStatusConsumer.SiteStatusChanged
		{
			add
			{
				this._siteStatusChanged += value;
			}
			remove
			{
				this._siteStatusChanged -= value;
			}
		}

		TimeSpan ISiteListStatusConsumer.ElapsedTime
		{
			get
			{
				lock (((ICollection)this._statuses).SyncRoot)
				{
					TimeSpan total = new TimeSpan();

					foreach (SiteListStatus status in this._statuses.Values)
					{
						total += status.Duration;
					}

					return total;
				}
			}
		}

		/// <summary>
		/// Computes two estimates: the whole-run average (elapsed divided by processed) and the
		/// recent-window average; both are logged, but only the window one is returned. With
		/// nothing processed it returns zero.
		/// </summary>
		TimeSpan ISiteListStatusConsumer.EstimatedTimeLeft
		{
			get
			{
				int processed = ((ISiteListStatusConsumer)this).ProcessedCount;

				if (processed > 0)
				{
					var totalSites = ((ISiteListStatusConsumer)this).SiteCount;
					var originalTicksPerSite = ((ISiteListStatusConsumer)this).ElapsedTime.Ticks / processed;
					// Example: 200 s elapsed over 20 processed gives 10 s per site; 80 sites left
					// gives 800 s. Tick division truncates.
					var originalTimeRemaining = (totalSites - processed) * originalTicksPerSite;
					var originalTimeSpanRemaining = TimeSpan.FromTicks(originalTimeRemaining);

					// calculate the last N sites average time
					var lastNSitesTicks = 0L;
					foreach (var site in this.lastNSites)
					{
						lastNSitesTicks += site.Ticks;
					}

					// Example: last three sites took 10, 20, 30 s, sum 60 s; 80 remaining gives
					// 80*60/3 = 1600 s. The sum is divided by how many durations are held.
					var newTimeRemainingTicks = (totalSites - processed) * lastNSitesTicks
						/ Math.Max(this.lastNSites.Count, 1);
					var newTimeSpanRemaining = TimeSpan.FromTicks(newTimeRemainingTicks);

					// write out the estimate to a file
					try
					{
						// Rows are written only after a new completion, not on every poll.
						if (this.newStatus)
						{
							var text = totalSites + ","
								+ processed + ","
								+ DateTime.Now + ","
								+ originalTimeSpanRemaining + ","
								+ newTimeSpanRemaining + ","
								+ (DateTime.Now + originalTimeSpanRemaining) + ","
								+ (DateTime.Now + newTimeSpanRemaining) + "\n";

							// Write failures are ignored so the estimate is still returned.
							File.AppendAllText(estimaterFile, text);

							this.newStatus = false;
						}
					}

					catch
					{
					}

					return newTimeSpanRemaining;
				}

				return TimeSpan.Zero;
			}
		}

		int ISiteListStatusConsumer.SiteCount
		{
			get
			{
				lock (((ICollection)this._statuses).SyncRoot)
				{
					int total = 0;

					foreach (SiteListStatus status in this._statuses.Values)
					{
						total += status.Count;
					}

					return total;
				}
			}
		}

		bool ISiteListStatusConsumer.SiteCountIsApproximate
		{
			get
			{
				return this._countIsApproximate;
			}
		}

		/// <summary>
		/// Processed means succeeded plus failed, matching the final states timed in
		/// SiteStatusUpdated.
		/// </summary>
		int ISiteListStatusConsumer.ProcessedCount
		{
			get
			{
				lock (((ICollection)this._statuses).SyncRoot)
				{
					int total = 0;

					foreach (SiteListStatus status in this._statuses.Values)
					{
						total += status.SuccessCount + status.FailedCount;
					}

					return total;
				}
			}
		}

		/// <summary>
		/// Example: 30 successes and 10 failures give 0.75; with none of either it returns 0
		/// instead of dividing by zero.
		/// </summary>
		double ISiteListStatusConsumer.Yield
		{
			get
			{
				lock (((ICollection)this._statuses).SyncRoot)
				{
					double failures = 0;
					double successes = 0;

					foreach (SiteListStatus status in this._statuses.Values)
					{
						failures += status.FailedCount;
						successes += status.SuccessCount;
					}

					double total = successes + failures;

					if (total > 0)
					{
						return successes / total;
					}
					else
					{
						return 0;
					}
				}
			}
		}

		/// <summary>
		/// Leaves the current list, the timing window and event subscribers unchanged.
		/// </summary>
		void IManager.ResetLists()
		{
			lock (((ICollection)this._statuses).SyncRoot)
			{
				this._statuses.Clear();
			}

			this._statusNames.Clear();
			this._countIsApproximate = false;
			this._currentPass = string.Empty;
		}

		void IManager.FinalizeCurrentSiteListStatus()
		{
			if (this._currentSiteListStatus != null)
			{
				this._currentSiteListStatus.Finish();
			}
		}

		/// <summary>
		/// Name of whichever list last started processing or raised a site update.
		/// </summary>
		string ISiteListStatusConsumer.CurrentPass
		{
			get { return this._currentPass; }
		}
	}
}
