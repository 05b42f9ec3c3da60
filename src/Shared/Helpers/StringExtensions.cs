/*
 * Uppercases only the first character, so "timeline" gives "Timeline"; an empty string throws.
 */
namespace Oblatix.ManicTime.Shared.Helpers
{
	public static class StringExtensions
	{
		public static string ToPascalCase(this string value)
		{
			return char.ToUpperInvariant(value[0]) + value.Substring(1);
		}
	}
}
