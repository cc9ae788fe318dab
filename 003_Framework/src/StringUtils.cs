/*
 * Small string helpers. Names are split into digit and non-digit runs so one number can be
 * stepped. HTML entities are decoded. A line with "\n" can be written to a StringBuilder. A comma-
 * or space-separated list can be expanded, with a bracketed start:end range in a token producing
 * one string per integer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Framework {
    public static class StringUtils {
        /// <summary>
        /// Returns the digits from start up to the first non-digit or the end, or an empty string
        /// if str[start] is not a digit. start must lie within 0..Length. GetNonNumberPart mirrors
        /// this for non-digits.
        /// </summary>
        public static string GetNumberPart(string str, int start) {
            int pos;
            for (pos = start; pos < str.Length; pos++) {
                if (!char.IsDigit(str[pos])) {
                    break;
                }
            }
            return str.Substring(start, pos - start);
        }

        public static string GetNonNumberPart(string str, int start) {
            int pos;
            for (pos = start; pos < str.Length; pos++) {
                if (char.IsDigit(str[pos])) {
                    break;
                }
            }
            return str.Substring(start, pos - start);
        }

        /// <summary>
        /// Adds step to one number in the name, with numericGroup counted from the right. For
        /// example, "Wall12_3" splits into Wall, 12, _, 3 and becomes "Wall12_4" by default, or
        /// "Wall13_3" with numericGroup 1. A name with no digits gets "_1" appended, so "Door"
        /// gives "Door_1". Null or empty gives "NAME_0", and a step of 0 throws.
        /// </summary>
        public static string StepName(string oldName, int numericGroup = 0, int step = 1) {
            if (step == 0) {
                throw new Exception("Bad step");
            }
            if (oldName == null || oldName.Length == 0) {
                return "NAME_0";
            }
            int numericCount = 0;
            List<string> myParts = new List<string>();
            for (int i = 0; i < oldName.Length; i++) {
                string str;
                if (char.IsDigit(oldName[i])) {
                    str = GetNumberPart(oldName, i);
                    numericCount++;
                } else {
                    str = GetNonNumberPart(oldName, i);
                }
                if (str.Length == 0) {
                    break;
                }
                myParts.Add(str);
                // Jumps to the run's last character, so the loop's i++ lands on the next run.
                i += (str.Length - 1);
            }
            if (numericGroup < 0) {
                numericGroup = 0;
            }
            // Clamps numericGroup to the available numbers, so asking for group 5 in "Wall12_3"
            // steps the first number, 12.
            if (numericGroup > numericCount - 1) {
                numericGroup = numericCount - 1;
            }
            // Turns the right-based index into a left-based one: with 2 numbers, group 0 becomes
            // index 1.
            numericGroup = numericCount - numericGroup - 1;
            string newName = "";
            bool stepped = false;
            int numCount = 0;
            foreach (var s in myParts) {
                if (!char.IsDigit(s[0])) {
                    newName += s;
                } else {
                    if (numCount == numericGroup) {
                        // Padding is lost, so "A007" becomes "A8", and a digit run too large for
                        // int makes int.Parse throw OverflowException.
                        int num = int.Parse(s);
                        num += step;
                        newName += num.ToString();
                        stepped = true;
                        numCount++;
                    } else {
                        // Every other number is copied as it stands.
                        numCount++;
                        newName += s;
                    }
                }
            }
            if (!stepped) {
                newName += "_1";
            }
            return newName;
        }

        /// <summary>
        /// HtmlDecode turns entities such as &amp;amp; into characters, then every 'Â' is removed.
        /// </summary>
        public static string DecodeUnicodeEntities(this string source) {
            source = System.Web.HttpUtility.HtmlDecode(source);
            return source.Replace("Â", "");
        }

        /// <summary>
        /// Always ends the line with "\n", not Environment.NewLine.
        /// </summary>
        public static void WriteLine(this StringBuilder sb, string str) {
            sb.Append(str);
            sb.Append("\n");
        }

        /// <summary>
        /// Tokens are split on commas and spaces, so a space inside brackets breaks the range. For
        /// example, "P[1:3]x, Q" gives P1x, P2x, P3x, Q, and "P[3:1]" counts down to P3, P2, P1.
        /// Any token without a well-formed pair of integers is kept unchanged.
        /// </summary>
        public static List<string> ExpandStringMacros(string source) {
            var result = new List<string>();
            var parts = source.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts) {
                string before = "";
                string after = "";
                int openBracketPos = part.IndexOf('[');
                if (openBracketPos >= 0) {
                    // Uses the first '[' and first ']' only; if ']' is missing or comes first, the
                    // token is kept unchanged.
                    int closeBracketPos = part.IndexOf(']');
                    if (closeBracketPos > openBracketPos) {
                        before = part.Substring(0, openBracketPos);
                        after = part.Substring(closeBracketPos + 1);
                        string middle = part.Substring(openBracketPos + 1, closeBracketPos - openBracketPos - 1);
                        int colonPos = middle.IndexOf(':');
                        if (colonPos >= 0) {
                            string startString = middle.Substring(0, colonPos);
                            string endString = middle.Substring(colonPos + 1);
                            int startNum;
                            if (!int.TryParse(startString, out startNum)) {
                                result.Add(part);
                            } else {
                                int endNum;
                                if (!int.TryParse(endString, out endNum)) {
                                    result.Add(part);
                                } else {
                                    int step = 1;
                                    if (startNum > endNum) {
                                        step = -1;
                                    }
                                    // Steps by 1 toward endNum and stops on equality, so the end
                                    // value is included and a single-value range like [4:4] yields
                                    // one string.
                                    for (int i=startNum; true; i += step) {
                                        var newStr = before + i.ToString() + after;
                                        result.Add(newStr);
                                        if (i == endNum) {
                                            break;
                                        }
                                    }
                                }
                            }
                        } else {
                            result.Add(part);
                        }
                    } else {
                        result.Add(part);
                    }
                } else {
                    result.Add(part);
                }
            }
            return result;
        }
    }
}
