/*
 * Sets a one-time unlocked flag by MD5-hashing a key into hex text and comparing it with stored
 * digests; only the first EnterKey call counts.
 */
using System;
using System.Security.Cryptography;

namespace Raptor
{
	/// <summary>
	/// Unlocks the program by key
	/// </summary>
	public static class SecurityCheck
	{
		private static bool _entered;
		private static bool _unlocked;

		internal static bool Unlocked
		{
			get { return _unlocked; }
		}

		public static void EnterKey(string key)
		{
			if (_entered)
				return;

			_entered = true;

			_unlocked = Unlock(key);
		}

		private static bool Unlock(string key)
		{
            MD5 md5 = MD5.Create();
		    string hashedText = ByteToString(md5.ComputeHash(StringToByte(key)));
			// One digest unlocks with no time limit, while the other unlocks only before a fixed
			// date.
			if (hashedText == "167425F76892DA40277A5957B9B3A223")
				return true;
			if (hashedText == "6CB576EC13726583FAB7DF279410F9B2")
			{
				if (System.DateTime.Now > new System.DateTime(2009, 6, 13))
				{
					return false;
				}
                return true;
            }

            // A key matching neither digest still unlocks until an earlier fixed date.
            if (System.DateTime.Now > new System.DateTime(2009, 5, 13))
            {
				return false;
            }
            return true;
		}

		private static string ByteToString(byte[] p)
		{
		    int len = p.Length;
			string res = "";
			for (int i = 0; i < len; i++)
			{
				// Hex does not pad, so byte 0x0A adds "A" rather than "0A".
				res += Microsoft.VisualBasic.Conversion.Hex(p[i]);
			}
			return res;
		}

		private static byte[] StringToByte(string p)
		{
			int len = p.Length;
			byte[] p_ = new byte[len];
			for (int i = 0; i < len; i++)
			{
                // Each char becomes one byte, and Convert.ToByte throws OverflowException for a
                // char above 255.
                p_[i] += Convert.ToByte(p[i]);
			}
			return p_;
		}
	}
}
