/*
 * Body of the answer to the home request: the home environment.
 */
namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	public class V3HomeResource
	{
		public V3EnvironmentResource HomeEnvironment { get; set; }
	}
}
