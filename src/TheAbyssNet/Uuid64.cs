/*
 * Wraps a 64-bit unsigned value and converts it to and from a dashed hex text of four groups of
 * four digits. Equality and hashing use the wrapped value.
 */
using System;

namespace TheAbyssNet
{
	/// Implements 64-bit UUID (just a wrapper around uint64) with string conversions.
	public class Uuid64 : IEquatable<ulong>
	{
		private readonly ulong _uuid;

		public static Uuid64 Zero = new Uuid64(0UL);

		public Uuid64(ulong input)
		{
			_uuid = input;
		}

		public Uuid64(string input)
		{
			_uuid = ParseHex(input);
		}

		public bool Equals(Uuid64 other)
		{
			return _uuid == other._uuid;
		}

		public bool Equals(ulong other)
		{
			return _uuid == other;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// Requires an exact runtime type match, so a derived type never equals a Uuid64.
			return obj.GetType() == GetType() && Equals((Uuid64)obj);
		}

		public override int GetHashCode()
		{
			return _uuid.GetHashCode();
		}

		public static string ToHex(ulong input)
		{
			byte[] bytes = BitConverter.GetBytes(input);
			// BitConverter follows machine byte order. On a little-endian machine,
			// 0x0102030405060708 becomes 0102-0304-0506-0708.
			string hex = $"{bytes[7]:x2}{bytes[6]:x2}-{bytes[5]:x2}{bytes[4]:x2}-{bytes[3]:x2}{bytes[2]:x2}-{bytes[1]:x2}{bytes[0]:x2}";
			return hex;
		}

		private static ulong ParseHex(string hex)
		{
			hex = hex.Replace("-", string.Empty);
			// Dashes are stripped first. Non-hex text throws FormatException, and more than 16
			// digits throws OverflowException; TryParse turns both into false with a null result.
			var parsedValue = Convert.ToUInt64(hex, 16);
			return parsedValue;
		}

		public static bool TryParse(string input, out Uuid64 result)
		{
			result = null;
			try
			{
				result = new Uuid64(ParseHex(input));
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string ToHex()
		{
			return ToHex(_uuid);
		}

		public ulong Toulong()
		{
			return _uuid;
		}

		public override string ToString()
		{
			return ToHex();
		}
	}
}
