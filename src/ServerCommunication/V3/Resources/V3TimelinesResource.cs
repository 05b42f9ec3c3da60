namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	/// <summary>
	/// Every timeline of the server, with the server's own environment.
	/// </summary>
	public class V3TimelinesResource
	{
		public V3EnvironmentResource HomeEnvironment { get; set; }
		public V3TimelineResource[] Timelines { get; set; }
	}
}
