namespace Rendario.Types.Services
{
	/// <summary>
	/// One site of a list: its name and the state it was last updated to (null until then).
	/// </summary>
	public class SiteStatus
	{
		public SiteStatus(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }

		public SiteStateBase State { get; internal set; }
	}
}
