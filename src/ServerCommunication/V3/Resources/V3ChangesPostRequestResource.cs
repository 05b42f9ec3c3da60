/*
 * Body posted with a batch of changes for one timeline. The full constructor turns
 * expectedLastChangeId into its hexadecimal text and leaves it null when no id is given. The
 * parameterless constructor leaves every property null so a deserializer can fill them.
 */
using ManicTime.Storage;

namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	public class V3ChangesPostRequestResource
	{
		public V3ChangesPostRequestResource()
		{
		}

		public V3ChangesPostRequestResource(string timelineKey, V3ChangeResource[] changes, RandomSequence expectedLastChangeId, string lockKey, string type, string version)
		{
			TimelineKey = timelineKey;
			Changes = changes;
			ExpectedLastChangeId = expectedLastChangeId?.ToString();
			LockKey = lockKey;
			Type = type;
			Version = version;
		}

		public string TimelineKey { get; set; }
		public V3ChangeResource[] Changes { get; set; }
		public string ExpectedLastChangeId { get; set; }
		public string LockKey { get; set; }
		public string Type { get; set; }
		public string Version { get; set; }
	}
}
