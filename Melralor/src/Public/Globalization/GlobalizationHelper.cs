/*
 * Normalizes decimal commas to dots in user input for double and decimal properties when the
 * current culture uses a dot separator.
 */
using System;
using System.Threading;

namespace Melralor.Public.Globalization
{
    public class GlobalizationHelper
    {
        public static string HandleDecimalPoint(Type propertyType, string inputValue)
        {
            if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (propertyType == typeof(double) ||
                    propertyType == typeof(decimal) ||
                    propertyType == typeof(Nullable<double>) ||
                    propertyType == typeof(Nullable<decimal>)
                    )
                {
                    if (!String.IsNullOrWhiteSpace(inputValue))
                    {
                        // Example: "3,14" becomes "3.14". In a comma culture, or for other types,
                        // the input is returned unchanged.
                        inputValue = inputValue.Replace(',', '.');
                    }
                }
            }

            return inputValue;


        }
    }
}
