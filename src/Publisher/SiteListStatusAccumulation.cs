/*
 * Two accumulation modes: none, or accumulating the site count.
 */
namespace Rendario.Types.Services.Publisher
{
	public enum SiteListStatusAccumulation
	{
		NoAccumulation,
		AccumulateSiteCount
	}
}
