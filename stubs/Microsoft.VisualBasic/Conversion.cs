// Replacement for the Visual Basic runtime's Conversion.Hex, which Mono does not ship; only the member RaptorShared calls.
namespace Microsoft.VisualBasic
{
    public static class Conversion
    {
        /// <summary> The byte as upper-case hexadecimal digits, without leading zeros. </summary>
        public static string Hex(byte number)
        {
            return number.ToString("X", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
