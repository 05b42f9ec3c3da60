/*
 * One shared TimelineStorageServer 1.0 schema type; since equality is by reference, compare its
 * Name.
 */
namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
	public static class StorageServerChangeLogSchemaType
	{
		public static readonly ChangeLogSchemaType TimelineStorageServer = new ChangeLogSchemaType("TimelineStorageServer", "1.0");
	}
}
