using System;
using System.Data.SqlTypes;

namespace TORSATRA.Framework.SDK {
    /// <summary>
    /// provides calculation utility functions for common tasks
    /// </summary>
    public static class MathUtility {
        /// <summary>
        /// round up a value to interval. e.g. round 43 to 45
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="interval">interval</param>
        public static int RoundUpToNearest(int value, int interval) {
            // An interval of 0 returns the value unchanged instead of dividing by zero.
            if (interval == 0) {
                return value;
            }
            if (value % interval == 0) {
                return value;
            } else {
                // Integer division drops the remainder, then one interval is added. For example,
                // 43 with interval 5 gives (8 + 1) * 5 = 45. An exact multiple such as 45 returns
                // unchanged.
                return ((value / interval + 1) * interval);
            }
        }

        /// <summary>
        /// round a decimal value to 2 decimals
        /// </summary>
        public static decimal RoundDecimal(decimal value) {
            // Math.Round defaults to banker's rounding, so a midpoint goes to the even digit. For
            // example, 2.345 gives 2.34 and 2.355 gives 2.36.
            return Math.Round(value, 2);
        }

        /// <summary>
        /// round a decimal value
        /// </summary>
        public static double RoundDouble(double value, int digits) {
            return Math.Round(value, digits);
        }

        /// <summary>
        /// allows bar length to be measured in daily, weekly or monthly
        /// </summary>
        /// <param name="value">range that will be divide by into the bar length</param>
        /// <param name="round">if round is true, units will be round up;otherwise down</param>
        public static double ConvertToNiceValue(double value, bool round) {
            double scale = 0;
            double normalizedValue = 0;
            double niceValue = 10;

            // Zero and negative values skip Log10 and use scale 0, so they always return 1.
            if (value <= 0) {
                scale = 0;
            } else {
                scale = Math.Floor(Math.Log10(value));
            }

            // Scales the value into the range 1 to 10. For example, 430 gives scale 2 and a
            // normalized value of 4.3.
            normalizedValue = (double)value / Math.Pow(10, scale);
            // Cut-offs that pick the closest of 1, 2, 5 or 10. For example, 430 gives 500, 250
            // gives 200 and 800 gives 1000.
            if (round) {
                if (normalizedValue < 1.5) {
                    niceValue = 1;
                } else if (normalizedValue < 3) {
                    niceValue = 2;
                } else if (normalizedValue < 7) {
                    niceValue = 5;
                }
            } else {
                // Picks the smallest of 1, 2, 5 or 10 that is not below the normalized value. For
                // example, 250 gives 500 and 430 gives 500.
                if (normalizedValue <= 1) {
                    niceValue = 1;
                } else if (normalizedValue <= 2) {
                    niceValue = 2;
                } else if (normalizedValue <= 5) {
                    niceValue = 5;
                }
            }
            // A normalized value past every cut-off keeps the default of 10, which moves the
            // result up to the next power of ten.
            return niceValue * Math.Pow(10, scale);
        }

        /// <summary>
        /// test if a bit in the bit field is turned on. 0 for off, 1 for on
        /// </summary>
        /// <param name="bitField">bit field</param>
        /// <param name="position">position of the target bit</param>
        public static bool TestBit(int bitField, int position) {
            // The shift binds tighter than &. With no range check, C# masks the shift count to 5
            // bits, so position 33 tests bit 1.
            return !((bitField & 1 << position) == 0);
        }
        /// <summary>
        /// test if a bit in the bit field is turned on. 0 for off, 1 for on
        /// </summary>
        /// <param name="bitField">bit field</param>
        /// <param name="position">position of the target bit</param>
        public static bool TestBit(long bitField, int position) {
            // 1L keeps the shift in 64 bits, so positions 32 to 63 can be reached.
            return !((bitField & 1L << position) == 0);
        }

        /// <summary>
        /// turn on bit at position for target bit field
        /// </summary>
        /// <param name="bitField">bit field</param>
        /// <param name="position">position of the target bit</param>
        public static bool SetBit(ref int bitField, int position) {
            // An out-of-range position returns false and leaves the field unchanged. Setting
            // position 31 turns the value negative.
            if (position >= 0 && position < 32) {
                bitField = bitField | (1 << position);
                return true;
            }
            return false;
        }
        /// <summary>
        /// turn on bit at position for target bit field
        /// </summary>
        /// <param name="bitField">bit field</param>
        /// <param name="position">position of the target bit</param>
        public static bool SetBit(ref long bitField, int position) {
            if (position >= 0 && position < 64) {
                bitField = bitField | (1L << position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// turn off bit at position for target bit field
        /// </summary>
        /// <param name="bitField">bit field</param>
        /// <param name="position">position of the target bit</param>
        public static bool ClearBit(ref int bitField, int position) {
            // Same range rule as SetBit. The mask has every bit set except the target.
            if (position >= 0 && position < 32) {
                bitField = bitField & ~(1 << position);
                return true;
            }
            return false;
        }
        /// <summary>
        /// turn off bit at position for target bit field
        /// </summary>
        /// <param name="bitField">bit field</param>
        /// <param name="position">position of the target bit</param>
        public static bool ClearBit(ref long bitField, int position) {
            if (position >= 0 && position < 64) {
                bitField = bitField & ~(1L << position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// test if a number is even
        /// </summary>
        public static bool IsEven(int value) {
            int remainder = 0;
            // The remainder takes the sign of the dividend, so -3 gives -1. Comparing with 0 still
            // handles negative values.
            Math.DivRem(value, 2, out remainder);
            return (remainder == 0);
        }

        /// <summary>
        /// byte array comparison
        /// </summary>
        public static bool CompareByteArray(byte[] a, byte[] b) {
            // Two null arrays count as equal, but a null and a non-null array do not.
            if (a == null && b == null) {
                return true;
            } else if (a == null || b == null) {
                return false;
            } else if (a.Length < b.Length) {
                return false;
            } else if (a.Length > b.Length) {
                return false;
            }
            // The lengths are already equal here, so b[i] is always in range. The loop returns at
            // the first byte that differs.
            for (int i = 0; i < a.Length; i++) {
                if (a[i] < b[i]) {
                    return false;
                }
                if (a[i] > b[i]) {
                    return false;
                }
            }
            return true;
        }

        public static decimal GetPayAmount(decimal hourlyCost, int workDuration) {
            // The product is computed in double and then cast, so the result is not rounded. Cents
            // can carry binary fractions unless the caller rounds, for example with RoundDecimal.
            return (decimal)(((double)hourlyCost) * Formatter.DurationToHours(workDuration));
        }

        public static decimal GetPayAmount(decimal hourlyCost, double rateMultiplier, int workDuration) {
            return (decimal)(((double)hourlyCost) * rateMultiplier * Formatter.DurationToHours(workDuration));
        }
    }
}
