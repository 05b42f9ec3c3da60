using System.Globalization;

namespace ManicTime.Storage
{
	/// <summary>
	/// A change id: a 64-bit number written in hexadecimal, so its text needs no escaping.
	/// </summary>
	public class RandomSequence
	{
		public static readonly RandomSequence MinValue = new RandomSequence(0);

		private readonly ulong _value;

		private RandomSequence(ulong value)
		{
			_value = value;
		}

		public bool IsMinValue => _value == 0;

		public static RandomSequence Parse(string value)
		{
			return string.IsNullOrEmpty(value) ? null : new RandomSequence(ulong.Parse(value, NumberStyles.AllowHexSpecifier));
		}

		public override bool Equals(object obj)
		{
			return obj is RandomSequence other && other._value == _value;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToString()
		{
			return _value.ToString("x");
		}
	}
}
