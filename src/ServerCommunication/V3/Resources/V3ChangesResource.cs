namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	/// <summary>
	/// Next is the id to continue from.
	/// </summary>
	public class V3ChangesResource
	{
		public string Next { get; set; }
		public V3ChangeResource[] Items { get; set; }
	}
}
