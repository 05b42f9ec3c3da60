namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
	/// <summary>
	/// The schemas that a local timeline may be a replica of.
	/// </summary>
	public static class TimelineSchemas
	{
		public static readonly ChangeLogSchema[] PublicSchemas =
		{
			new ChangeLogSchema(new ChangeLogSchemaType("Activity", "1.0")),
		};
	}
}
