/*
 * Wire form of a schema's name and version. CreateSchemaType builds a new ChangeLogSchemaType from
 * them.
 */
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	public class V3TimelineSchemaResource
	{
		public string Name { get; set; }
		public string Version { get; set; }

		public ChangeLogSchemaType CreateSchemaType()
		{
			return new ChangeLogSchemaType(Name, Version);
		}
	}
}
