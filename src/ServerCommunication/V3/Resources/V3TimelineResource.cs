namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	/// <summary>
	/// A timeline master; Changes is set only in answer to a request for changes.
	/// </summary>
	public class V3TimelineResource
	{
		public string TimelineKey { get; set; }
		public string Name { get; set; }
		public V3EnvironmentResource HomeEnvironment { get; set; }
		public V3TimelineSchemaResource Schema { get; set; }
		public string LastChangeId { get; set; }
		public string LastGarbageCollectedChangeId { get; set; }
		public V3ChangesResource Changes { get; set; }
	}
}
