/*
 * One change: its RandomSequence id and its named values. Values is held by reference, not copied.
 */
using System.Collections.Generic;
using ManicTime.Storage;

namespace Shared.Storage.Timelines.ChangeLogs
{
	public class Change
	{
		public Change(RandomSequence id, Dictionary<string, object> values)
		{
			Id = id;
			Values = values;
		}

		public RandomSequence Id { get; }
		public Dictionary<string, object> Values { get; }
	}
}
