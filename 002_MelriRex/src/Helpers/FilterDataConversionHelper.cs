/*
 * Parses filter text such as "-2.2k" or "±100n" into a sign and a number scaled by its SI prefix,
 * and keeps any text without digits as a non-numeric value. The comparer then sorts these values,
 * placing numbers by signed magnitude and text around them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelriRex.Helpers
{
    public static class FilterDataConversionHelper
    {
        /// <summary>
        /// A prefix at index i scales by 10^(3(i+1)), so 'M' at index 1 gives 10^6 and 'µ' at index
        /// 1 gives 10^-6.
        /// </summary>
        static readonly char[] IncPrefixes = { 'k', 'M', 'G', 'T', 'P', 'E', 'Z', 'Y' };
        static readonly char[] DecPrefixes = { 'm', 'µ', 'n', 'p', 'f', 'a', 'z', 'y' };
        static readonly char[] Signs = { '-', '±' };

        public static FilterValue Convert(string value)
        {
            char sign = '\0';
            char prefix = '\0';
            string number = null;
            double numericValue = 0;

            // A sign counts only as the first character, and spaces are skipped. Other characters
            // before the first digit are dropped, while the first non-space character after the
            // digits ends the scan as the prefix candidate.
            for (int i = 0; i < value.Length; i++)
            {
                if (i == 0 && Signs.Contains(value[0])) sign = value[i];
                else
                    if (char.IsDigit(value[i]) || value[i] == '.') number += value[i];
                else if (number != null && value[i] != ' ')
                {
                    // Upper-case 'K' is accepted as kilo.
                    if (value[i] == 'K') { prefix = IncPrefixes[0]; break; }
                    prefix = value[i];
                    break;
                }
            }

            double numValue;
            if (double.TryParse(number, out numValue))
            {
                numericValue = numValue;
                if (!string.IsNullOrEmpty(value))
                {
                    // A trailing character outside both tables, such as a unit letter, leaves the
                    // number unscaled.
                    if (IncPrefixes.Contains(prefix) || DecPrefixes.Contains(prefix))
                    {
                        int index;
                        if (IncPrefixes.Contains(prefix))
                        {
                            index = IncPrefixes.ToList().IndexOf(prefix);
                            // For example, "2.2k" gives 2.2 × 10^3 = 2200.
                            numericValue = numValue * Math.Pow(10, (index + 1) * 3);
                        }
                        else
                        {
                            index = DecPrefixes.ToList().IndexOf(prefix);
                            // For example, "100n" gives 100 × 10^-9.
                            numericValue = numValue * Math.Pow(10, -(index + 1) * 3);
                        }
                    }
                }
            }

            // The result is numeric whenever any digit or dot was collected. For example, "."
            // yields Number 0 because the parse fails.
            return !string.IsNullOrEmpty(number) ? new FilterValue { Sign = sign, Number = numericValue } : new FilterValue { NotNumericValue = value };
        }
    }

    public class FilterValue
    {
        public char Sign { get; set; }

        public double Number { get; set; }

        public string NotNumericValue { get; set; }
    }

    public class FilterValueComparer : IComparer<FilterValue>
    {
        /// <summary>
        /// Text equal to "-" or "*" sorts before every number, and all other text sorts after
        /// numbers.
        /// </summary>
        private static readonly List<string> PrioritySymbols = new List<string> { "-", "*" };

        public int Compare(FilterValue s1, FilterValue s2)
        {
            // A '±' value keeps its positive magnitude.
            double numb1 = (s1.Sign == '-') ? -s1.Number : s1.Number;
            double numb2 = (s2.Sign == '-') ? -s2.Number : s2.Number;

            if (s1.NotNumericValue == null && s2.NotNumericValue == null)
            {
                if (numb1 > numb2)
                {
                    // A '±' value sorts before an unsigned non-zero value whatever the magnitudes,
                    // so ±5 comes before 3. Against an unsigned zero, the plain numeric order
                    // applies.
                    if (s1.Sign == '±' && s2.Sign == '\0' && numb2 != 0) return -1;
                    return 1;
                }
                if (numb1 < numb2)
                {
                    if (s2.Sign == '±' && s1.Sign == '\0' && numb1 != 0) return 1;
                    return -1;
                }
                if (numb1 == numb2)
                    return 0;
            }
            if (s1.NotNumericValue == null && s2.NotNumericValue != null)
            {
                if (PrioritySymbols.Contains(s2.NotNumericValue)) return 1;
                return -1;
            }
            if (s2.NotNumericValue == null && s1.NotNumericValue != null)
            {
                if (PrioritySymbols.Contains(s1.NotNumericValue)) return -1;
                return 1;
            }
            // Two text values are compared ignoring case.
            return String.Compare(s1.NotNumericValue, s2.NotNumericValue, true);
        }
    }
}
