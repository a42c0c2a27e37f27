namespace Rendario.Types.Services
{
	/// <summary>
	/// A site's state; the manager tells the states apart by type.
	/// </summary>
	public abstract class SiteStateBase
	{
	}

	public class PreprocessingState : SiteStateBase
	{
	}

	public class SucceededState : SiteStateBase
	{
	}

	public class FailedState : SiteStateBase
	{
	}
}
