namespace Shared.Storage.Timelines
{
	/// <summary>
	/// Which of a device's timelines the server timeline takes, by schema name.
	/// </summary>
	public class SettingsServerTimeline
	{
		public SettingsServerTimeline(params string[] deviceSchemaNames)
		{
			DeviceSchemaNames = deviceSchemaNames;
		}

		public string[] DeviceSchemaNames { get; }
	}
}
