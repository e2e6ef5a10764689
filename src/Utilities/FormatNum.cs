/*
 * Groups digits in threes with spaces by recursing on val / 1000; 1005 gives "1 005", with
 * zero-padded low groups.
 */
namespace Utilities
{
    public static class FormatNum
    {
        public static string Format(ulong val)
        {
            if (val == 0) return "0";

            if (val / 1000 == 0) return val.ToString();

            var rest = Format(val / 1000);
            var current = val % 1000;

            return rest + " " + current / 100 + current / 10 % 10 + current % 10;
        }
    }
}
