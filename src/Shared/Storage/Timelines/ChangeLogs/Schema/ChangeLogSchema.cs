/*
 * Wraps a ChangeLogSchemaType; server-timeline selection matches on its type's Name.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
	public class ChangeLogSchema
	{
		public ChangeLogSchema(ChangeLogSchemaType type)
		{
			Type = type;
		}

		public ChangeLogSchemaType Type { get; }
	}
}
