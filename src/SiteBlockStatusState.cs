namespace Rendario.Types.Services
{
	/// <summary>
	/// The states a block of a site is reported in.
	/// </summary>
	public enum SiteBlockStatusState
	{
		Running,
		Succeeded,
		Failed
	}
}
