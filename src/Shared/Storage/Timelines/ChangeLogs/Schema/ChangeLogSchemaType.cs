/*
 * Name and version of a change-log schema, which GetSchemaName and GetSchemaVersion return
 * unchanged. Equality is by reference, so compare by Name.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
	public class ChangeLogSchemaType
	{
		public ChangeLogSchemaType(string name, string version)
		{
			Name = name;
			Version = version;
		}

		public string Name { get; }
		public string Version { get; }

		public string GetSchemaName()
		{
			return Name;
		}

		public string GetSchemaVersion()
		{
			return Version;
		}
	}
}
