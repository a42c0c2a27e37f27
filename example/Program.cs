/*
 * Builds two passes of three sites each, registers each list with one manager under its pass name,
 * then processes the passes in turn, moving every site through preprocessing, one block report and
 * a final state. The handlers print the events the manager re-raises. The totals are printed at
 * the end, before the current list is finalized and all lists are reset.
 */
using System;
using System.Collections.Generic;

using Rendario.Types.Services;
using Rendario.Types.Services.HostAccess;
using Rendario.Types.Services.Publisher;
using Rendario.Types.Services.Subscriber;

// The library's one example: two passes of three sites each, with every event and the totals
// printed.
var manager = new SiteListStatusManager();
// One manager object serves both roles: the provider side registers and processes lists, and the
// consumer side carries the events and totals.
var provider = (ISiteListStatusProvider)manager;
var consumer = (ISiteBlockListStatusConsumer)manager;

consumer.ProcessingSiteList += (sender, args) =>
	Console.WriteLine("Processing a list of " + args.SiteListStatus.Count + " sites");
consumer.SiteStatusChanged += (sender, args) =>
	Console.WriteLine(consumer.CurrentPass + ": " + args.SiteStatus.Name + " is now "
		+ args.NewStatus.GetType().Name);
consumer.SiteBlockStatusChanged += (sender, args) =>
	Console.WriteLine(args.SiteStatus.Name + ": block " + args.BlockName + " " + args.NewState);

// The sites are kept here by pass because a list hands out each site only once, as the return
// value of AddSite, and gives no way to read them back.
var sites = new Dictionary<string, List<SiteStatus>>();

foreach (var pass in new[] { "first", "second" })
{
	var list = new SiteListStatus();
	sites[pass] = new List<SiteStatus>();

	foreach (var name in new[] { "north", "south", "east" })
	{
		sites[pass].Add(list.AddSite(pass + "-" + name));
	}

	provider.AddSiteListStatus(pass, list);
}

foreach (var pass in sites.Keys)
{
	var list = provider.GetSiteListStatus(pass);
	provider.ProcessSiteListStatus(list);

	foreach (var site in sites[pass])
	{
		list.UpdateSiteStatus(site, new PreprocessingState());
		list.UpdateSiteBlockStatus(site, "render", SiteBlockStatusState.Succeeded);
		// Sites whose name ends in east end failed and the rest succeed, so each pass ends with
		// two of its three sites succeeded and one failed.
		list.UpdateSiteStatus(
			site, site.Name.EndsWith("east") ? new FailedState() : new SucceededState());
	}
}

provider.RenameSiteListStatus("second", "second-renamed");

Console.WriteLine("Sites: " + consumer.SiteCount
	+ (consumer.SiteCountIsApproximate ? " (approximate)" : ""));
Console.WriteLine("Processed: " + consumer.ProcessedCount);
Console.WriteLine("Yield: " + consumer.Yield.ToString("P0"));
Console.WriteLine("Elapsed: " + consumer.ElapsedTime);
Console.WriteLine("Estimated time left: " + consumer.EstimatedTimeLeft);
Console.WriteLine("Current pass: " + consumer.CurrentPass);

((IManager)manager).FinalizeCurrentSiteListStatus();
((IManager)manager).ResetLists();
// After the reset the manager is expected to report zero sites, as the tests check.
Console.WriteLine("After reset: " + consumer.SiteCount + " sites");
