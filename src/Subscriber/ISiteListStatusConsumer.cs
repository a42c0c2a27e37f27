/*
 * Subscriber-side contract: events for list processing and site state changes, plus totals such as
 * counts, yield, elapsed and estimated remaining time.
 */
using System;

namespace Rendario.Types.Services.Subscriber
{
	public interface ISiteListStatusConsumer
	{
		event ProcessingSiteListDelegate ProcessingSiteList;

		event SiteStatusChangedDelegate SiteStatusChanged;

		TimeSpan ElapsedTime { get; }

		TimeSpan EstimatedTimeLeft { get; }

		int SiteCount { get; }

		bool SiteCountIsApproximate { get; }

		int ProcessedCount { get; }

		double Yield { get; }

		string CurrentPass { get; }
	}
}
