using System;
using System.Globalization;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Helpers shared by the whole library: number text, parameters, names and files.
    /// </summary>
    public static class StaticUtils
    {
        // Numbers in product data and XML use '.' whatever the user's culture; text that is not a
        // number reads as 0.
        public static double StringToDouble(string s)
        {
            double d = 0.0;
            if (s == null || !double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return 0.0;
            }
            return d;
        }

        public static string DoubleToString(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
