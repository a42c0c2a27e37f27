namespace Rendario.Types.Services
{
	public delegate void SiteStatusUpdatedDelegate(object sender, SiteStatusUpdatedArgs args);

	/// <summary>
	/// Raised by a list, as sender, when one of its sites moves to a new state.
	/// </summary>
	public class SiteStatusUpdatedArgs
	{
		public SiteStatus Status;

		public SiteStateBase NewState;

		public SiteStatusUpdatedArgs(SiteStatus status, SiteStateBase newState)
		{
			this.Status = status;
			this.NewState = newState;
		}
	}
}
