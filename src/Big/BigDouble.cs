/*
 * Holds a number as a mantissa times a power of ten so it can grow past double's range. Every
 * constructor normalizes through the public one, and arithmetic works directly on mantissas and
 * exponents. Zero, NaN and the infinities keep exponent 0, with NaN stored as 0.
 */
using System;

namespace Big
{
    /// <summary>
    /// A number held as a mantissa in [1, 10) and a power of ten, so that values pass the range of double.
    /// </summary>
    [Serializable]
    public struct BigDouble : IComparable<BigDouble>, IEquatable<BigDouble>
    {
        public static readonly BigDouble Zero = new BigDouble(0);

        public readonly double Mantissa;
        public readonly long Exponent;

        public BigDouble(double value)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                Mantissa = value == 0 || double.IsNaN(value) ? 0 : value;
                Exponent = 0;
                return;
            }
            // For 1234, Floor(Log10) gives 3 and the mantissa 1.234. The two checks after it
            // correct a logarithm that rounds across a power of ten, scaling the mantissa back
            // into [1, 10).
            long e = (long)Math.Floor(Math.Log10(Math.Abs(value)));
            double m = value / Math.Pow(10, e);
            if (Math.Abs(m) >= 10) { m /= 10; e++; }
            if (Math.Abs(m) < 1) { m *= 10; e--; }
            Mantissa = m;
            Exponent = e;
        }

        BigDouble(double mantissa, long exponent)
        {
            BigDouble n = new BigDouble(mantissa);
            Mantissa = n.Mantissa;
            // Normalizes the mantissa and then adds the exponent, so (12.5, 3) becomes 1.25 with
            // exponent 4. A zero mantissa forces exponent 0, so every zero compares equal.
            Exponent = n.Mantissa == 0 ? 0 : n.Exponent + exponent;
        }

        public static implicit operator BigDouble(double value) => new BigDouble(value);

        public static BigDouble operator +(BigDouble a, BigDouble b)
        {
            if (a.Mantissa == 0) return b;
            if (b.Mantissa == 0) return a;
            if (a.Exponent < b.Exponent) (a, b) = (b, a);
            long shift = a.Exponent - b.Exponent;
            // When b is more than 17 powers of ten below a, a is returned as is: 1e20 + 1 gives
            // 1e20.
            return shift > 17 ? a : new BigDouble(a.Mantissa + b.Mantissa / Math.Pow(10, shift), a.Exponent);
        }

        public static BigDouble operator -(BigDouble a) => new BigDouble(-a.Mantissa, a.Exponent);
        public static BigDouble operator -(BigDouble a, BigDouble b) => a + -b;
        /// <summary>
        /// 2e3 times 5e4 gives mantissa 10 and exponent 7, which normalizes to 1 with exponent 8.
        /// </summary>
        public static BigDouble operator *(BigDouble a, BigDouble b) => new BigDouble(a.Mantissa * b.Mantissa, a.Exponent + b.Exponent);
        public static BigDouble operator /(BigDouble a, BigDouble b) => new BigDouble(a.Mantissa / b.Mantissa, a.Exponent - b.Exponent);

        /// <summary>
        /// Compares by the sign of the difference's mantissa, so values too far apart for addition
        /// still order correctly: 1e20 against 1 gives 1.
        /// </summary>
        public int CompareTo(BigDouble other) => Math.Sign((this - other).Mantissa);
        public static bool operator <(BigDouble a, BigDouble b) => a.CompareTo(b) < 0;
        public static bool operator >(BigDouble a, BigDouble b) => a.CompareTo(b) > 0;
        public static bool operator <=(BigDouble a, BigDouble b) => a.CompareTo(b) <= 0;
        public static bool operator >=(BigDouble a, BigDouble b) => a.CompareTo(b) >= 0;
        public static bool operator ==(BigDouble a, BigDouble b) => a.Equals(b);
        public static bool operator !=(BigDouble a, BigDouble b) => !a.Equals(b);
        public bool Equals(BigDouble other) => Mantissa == other.Mantissa && Exponent == other.Exponent;
        public override bool Equals(object obj) => obj is BigDouble other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Mantissa, Exponent);

        public static BigDouble Min(BigDouble a, BigDouble b) => a <= b ? a : b;

        /// <summary>Rounds down to the given number of decimals; a value too large to hold decimals is whole already.</summary>
        public BigDouble Floor(int digits)
        {
            // Exponents of 15 and up are returned unchanged. Rounding to six places before the
            // floor keeps 0.29 at two decimals from dropping to 0.28, since 0.29 times 100 comes
            // out just under 29 in double.
            if (Exponent >= 15) return this;
            double scale = Math.Pow(10, digits);
            return new BigDouble(Math.Floor(Math.Round(ToDouble() * scale, 6)) / scale);
        }

        public double ToDouble() => Mantissa * Math.Pow(10, Exponent);
        public float ToFloat() => (float)ToDouble();
        /// <summary>
        /// Clamps to the int range before the cast, which truncates: 2.9 gives 2, and 1e12 gives
        /// int.MaxValue.
        /// </summary>
        public int ToInt() => (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, ToDouble()));
        public string ToString(int digits) => BigString.ToString(this, digits);
        public override string ToString() => ToString(2);
    }
}
