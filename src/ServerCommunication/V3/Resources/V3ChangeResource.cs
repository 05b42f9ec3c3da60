/*
 * Wire form of a Change. The id travels as hexadecimal text, so id 255 becomes "ff", and
 * CreateChange parses it back. Values is shared with the Change, not copied.
 */
using System.Collections.Generic;
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;

namespace ManicTime.Client.ServerCommunication.V3.Resources
{
	public class V3ChangeResource
	{
		public V3ChangeResource()
		{
		}

		public V3ChangeResource(Change change)
		{
			Id = change.Id.ToString();
			Values = change.Values;
		}

		public string Id { get; set; }
		public Dictionary<string, object> Values { get; set; }

		public Change CreateChange()
		{
			return new Change(RandomSequence.Parse(Id), Values);
		}
	}
}
