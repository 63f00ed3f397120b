/*
 * Turns images, icons, colors and fonts into byte or string arrays for storage, and back again. A
 * one-byte array stands for a missing image or icon, and the deserializers turn it back into null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Drawing.Imaging;
using System.Globalization;

namespace Raptor.Settings
{
	internal static class Serializer
	{
		/// <summary>
		/// Returned for a null font: family name, size and style name.
		/// </summary>
		private static string[] defaultFont = { "Tahoma", "8", "Regular" };

		#region From Values To Serialized
		/// <summary>
		/// A null image makes Save throw NullReferenceException, which yields the one-byte
		/// placeholder.
		/// </summary>
		public static byte[] SerializeImage(System.Drawing.Image image)
		{
			try
			{
				MemoryStream stream = new MemoryStream();
				image.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
			catch (System.NullReferenceException)
			{
				return new byte[1];
			}
		}

		public static byte[] SerializeIcon(System.Drawing.Icon image)
		{
			try
			{
				MemoryStream stream = new MemoryStream();
				image.Save(stream);
				return stream.ToArray();
			}
			catch (System.NullReferenceException)
			{
				return new byte[1];
			}
		}

		/// <summary>
		/// Keeps only red, green and blue; DeserializeColor restores the color as fully opaque.
		/// </summary>
		public static byte[] SerializeColor(System.Drawing.Color color)
		{
			try
			{
				byte[] rgb = new byte[3];
				rgb[0] = color.R;
				rgb[1] = color.G;
				rgb[2] = color.B;
				return rgb;
			}
			catch (System.NullReferenceException)
			{
				return new byte[1];
			}
		}

		public static string[] SerializeFont(Font font)
		{
			if (font == null)
				return defaultFont;
			string[] serialized = new string[3];
			serialized[0] = font.FontFamily.Name;
			serialized[1] = Convert.ToString(font.Size, CultureInfo.InvariantCulture);
			serialized[2] = font.Style.ToString();
			return serialized;
		}
		#endregion
		#region From Serialized To Values
		public static System.Drawing.Image DeserializeImage(byte[] value)
		{
			if (value == null || value.Length <= 1)
				return null;
			return System.Drawing.Image.FromStream(new MemoryStream(value));
		}

		public static System.Drawing.Icon DeserializeIcon(byte[] value)
		{
			if (value == null || value.Length <= 1)
				return null;
			return new System.Drawing.Icon(new MemoryStream(value));
		}

		/// <summary>
		/// A null or empty array gives black.
		/// </summary>
		public static System.Drawing.Color DeserializeColor(byte[] rgb)
		{
			if (rgb == null || rgb.Length == 0)
				return System.Drawing.Color.Black;
			return System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]);
		}

		/// <summary>
		/// Expects the three parts that SerializeFont writes. The size is parsed with the invariant
		/// culture, so "8.25" reads the same in any locale. The style is parsed by enum name,
		/// including combined names such as "Bold, Italic".
		/// </summary>
		public static Font DeserializeFont(string[] str)
		{
			return new Font(str[0], (float)Convert.ToDouble(str[1], CultureInfo.InvariantCulture),
				(FontStyle)Enum.Parse(typeof(FontStyle), str[2]));
		}
		#endregion
	}
}
