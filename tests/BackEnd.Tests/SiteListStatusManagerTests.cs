/*
 * Drives SiteListStatusManager through its provider, consumer and host interfaces and checks its
 * expected behaviour. Lists are found and renamed by unique name, and processing makes a list
 * current. List events come back with the manager as sender, totals sum every registered list,
 * finished sites add rows to an estimate file, and a reset drops everything. xUnit builds a new
 * class instance for each test, so each test starts from a fresh manager field.
 */
using System;
using System.IO;
using System.Threading;

using Rendario.Types.Services;
using Rendario.Types.Services.HostAccess;
using Rendario.Types.Services.Publisher;
using Rendario.Types.Services.Subscriber;
using Xunit;

namespace BackEnd.Tests
{
	/// <summary>
	/// One class, so its tests run one at a time: every manager rewrites the one estimate file.
	/// </summary>
	public class SiteListStatusManagerTests
	{
		private readonly SiteListStatusManager manager = new SiteListStatusManager();

		private ISiteListStatusProvider Provider
		{
			get { return this.manager; }
		}

		private ISiteBlockListStatusConsumer Consumer
		{
			get { return this.manager; }
		}

		[Fact]
		public void RegisteredListIsFoundByNameAndATakenNameIsRefused()
		{
			var list = new SiteListStatus();
			this.Provider.AddSiteListStatus("first", list);
			var refused = new SiteListStatus();

			Assert.Throws<ArgumentException>(
				() => this.Provider.AddSiteListStatus("first", refused));
			// Updating the refused list after the throw must not disturb the manager, and the name
			// must still map to the first list.
			refused.UpdateSiteStatus(refused.AddSite("site"), new SucceededState());
			Assert.True(this.Provider.SiteListStatusExists("first"));
			Assert.Same(list, this.Provider.GetSiteListStatus("first"));
			Assert.False(this.Provider.SiteListStatusExists("other"));
			Assert.Null(this.Provider.GetSiteListStatus("other"));
		}

		[Fact]
		public void RenameMovesTheListToTheNewNameUnlessItIsTaken()
		{
			var list = new SiteListStatus();
			this.Provider.AddSiteListStatus("first", list);
			this.Provider.AddSiteListStatus("second", new SiteListStatus());

			Assert.Throws<ArgumentException>(
				() => this.Provider.RenameSiteListStatus("first", "second"));
			// A refused rename leaves the flag false; after the rename and a site update below, it
			// is expected to be true.
			Assert.False(this.Consumer.SiteCountIsApproximate);

			this.Provider.RenameSiteListStatus("first", "renamed");
			list.UpdateSiteStatus(list.AddSite("site"), new PreprocessingState());

			Assert.False(this.Provider.SiteListStatusExists("first"));
			Assert.Same(list, this.Provider.GetSiteListStatus("renamed"));
			// The pass name reported after an update follows the list's new name.
			Assert.Equal("renamed", this.Consumer.CurrentPass);
			Assert.True(this.Consumer.SiteCountIsApproximate);
		}

		[Fact]
		public void ProcessingAListMakesItCurrentAndRaisesProcessingSiteList()
		{
			var list = new SiteListStatus();
			this.Provider.AddSiteListStatus("first", list);
			object sender = null;
			ProcessingSiteListArgs raised = null;
			this.Consumer.ProcessingSiteList += (s, args) => { sender = s; raised = args; };

			this.Provider.ProcessSiteListStatus(list);

			Assert.Same(this.manager, sender);
			Assert.Same(list, raised.SiteListStatus);
			Assert.Same(list, this.Provider.CurrentSiteListStatus);
			Assert.Equal("first", this.Consumer.CurrentPass);
		}

		[Fact]
		public void ASiteStateChangeIsReRaisedWithTheManagerAsSender()
		{
			var current = new SiteListStatus();
			var other = new SiteListStatus();
			this.Provider.AddSiteListStatus("first", current);
			this.Provider.AddSiteListStatus("second", other);
			this.Provider.ProcessSiteListStatus(current);
			object sender = null;
			SiteStatusChangedArgs raised = null;
			this.Consumer.SiteStatusChanged += (s, args) => { sender = s; raised = args; };
			var site = other.AddSite("site");
			var state = new PreprocessingState();

			// The other list was never processed, yet its update is still re-raised and makes it
			// the current pass, so the manager listens to every registered list.
			other.UpdateSiteStatus(site, state);

			Assert.Same(this.manager, sender);
			Assert.Same(other, raised.SiteListStatus);
			Assert.Same(site, raised.SiteStatus);
			Assert.Same(state, raised.NewStatus);
			Assert.Same(state, site.State);
			Assert.Equal("second", this.Consumer.CurrentPass);
		}

		[Fact]
		public void ABlockUpdateIsReRaisedWithTheManagerAsSender()
		{
			var list = new SiteListStatus();
			this.Provider.AddSiteListStatus("first", list);
			object sender = null;
			SiteBlockStatusChangedArgs raised = null;
			this.Consumer.SiteBlockStatusChanged += (s, args) => { sender = s; raised = args; };
			var site = list.AddSite("site");

			list.UpdateSiteBlockStatus(site, "block", SiteBlockStatusState.Failed);

			Assert.Same(this.manager, sender);
			Assert.Same(site, raised.SiteStatus);
			Assert.Equal("block", raised.BlockName);
			Assert.Equal(SiteBlockStatusState.Failed, raised.NewState);
			Assert.Same(list, raised.SiteListStatus);
		}

		[Fact]
		public void TotalsAddUpEveryRegisteredList()
		{
			var started = new SiteListStatus();
			var notStarted = new SiteListStatus();
			notStarted.AddSite("waiting");
			this.Provider.AddSiteListStatus("first", started);
			this.Provider.AddSiteListStatus("second", notStarted);
			var succeeded = started.AddSite("succeeded");
			var failed = started.AddSite("failed");
			var running = started.AddSite("running");

			started.UpdateSiteStatus(running, new PreprocessingState());
			// Only a preprocessing state exists so far, and that yields zero.
			Assert.Equal(0, this.Consumer.Yield);
			started.UpdateSiteStatus(succeeded, new SucceededState());
			started.UpdateSiteStatus(failed, new FailedState());
			started.Finish();

			// Four is the three started sites plus the one waiting in the list that was never
			// updated; sites added after registration count too.
			Assert.Equal(4, this.Consumer.SiteCount);
			Assert.Equal(2, this.Consumer.ProcessedCount);
			// The two processed sites and the 0.5 yield fit the succeeded and failed sites, with
			// one success out of those two; the running and waiting sites are left out.
			Assert.Equal(0.5, this.Consumer.Yield);
			Assert.True(started.Duration > TimeSpan.Zero);
			// The unstarted list's Duration stays zero, so the elapsed total matches the started
			// list alone.
			Assert.Equal(started.Duration, this.Consumer.ElapsedTime);
		}

		[Fact]
		public void AFreshEstimateFileGetsItsHeaderAndOneRowPerFinishedSite()
		{
			const string estimateFile = "c:\\Estimate.csv";
			// Deleting the fixed-path file first makes the new manager write its header line.
			File.Delete(estimateFile);
			var fresh = new SiteListStatusManager();
			ISiteListStatusConsumer consumer = fresh;
			var list = new SiteListStatus();
			((ISiteListStatusProvider)fresh).AddSiteListStatus("first", list);
			var site = list.AddSite("site");
			list.AddSite("second");
			list.AddSite("third");

			list.UpdateSiteStatus(site, new PreprocessingState());
			// The first site takes at least 100 ms. With two of three sites still waiting, the
			// estimate is expected to be at least 2 × 100 ms = 200 ms.
			Thread.Sleep(100);
			list.UpdateSiteStatus(site, new SucceededState());

			Assert.True(consumer.EstimatedTimeLeft >= TimeSpan.FromMilliseconds(200));
			// Reading the estimate again must not add a row: the file still holds only the header
			// and the one finished site, with 3 total and 1 processed.
			_ = consumer.EstimatedTimeLeft;
			var lines = File.ReadAllLines(estimateFile);
			Assert.Equal(2, lines.Length);
			Assert.StartsWith("Total,Processed,", lines[0]);
			Assert.StartsWith("3,1,", lines[1]);
		}

		[Fact]
		public void FinalizeStopsTheCurrentListAndResetDropsEveryList()
		{
			var list = new SiteListStatus();
			IManager host = this.manager;
			// Finalizing with no current list must not throw.
			host.FinalizeCurrentSiteListStatus();
			this.Provider.AddSiteListStatus("first", list);
			this.Provider.ProcessSiteListStatus(list);
			list.UpdateSiteStatus(list.AddSite("site"), new PreprocessingState());
			this.Provider.RenameSiteListStatus("first", "renamed");

			// The list was renamed after processing but is still the one finalized; an unchanged
			// Duration after the sleep shows its stopwatch stopped.
			host.FinalizeCurrentSiteListStatus();
			var finished = list.Duration;
			Thread.Sleep(20);
			Assert.Equal(finished, list.Duration);

			host.ResetLists();

			Assert.False(this.Provider.SiteListStatusExists("renamed"));
			Assert.Equal(0, this.Consumer.SiteCount);
			Assert.False(this.Consumer.SiteCountIsApproximate);
			Assert.Equal(string.Empty, this.Consumer.CurrentPass);
			// The name freed by the reset can be registered again without a throw.
			this.Provider.AddSiteListStatus("renamed", new SiteListStatus());
		}
	}
}
