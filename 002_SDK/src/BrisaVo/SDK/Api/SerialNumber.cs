/*
 * Wraps a serial number string in a value type whose equality, hashing and text form all come from
 * that string. Instances are built through Parse or Empty. Comparison is ordinal and
 * case-sensitive, so codes that differ only in letter case are different serial numbers.
 */
using System;
using System.Linq;

namespace BrisaVo.SDK.Api
{
    public struct SerialNumber : IEquatable<SerialNumber>
    {
        private SerialNumber(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public bool Equals(SerialNumber other)
        {
            return Code == other.Code;
        }

        public override bool Equals(object obj)
        {
            // A null argument gives false. Any other object is cast to SerialNumber, so an object
            // of a different type makes the cast throw InvalidCastException.
            return !ReferenceEquals(null, obj) && Equals((SerialNumber) obj);
        }

        public override int GetHashCode()
        {
            return Code.GetHashCode();
        }

        public override string ToString()
        {
            // A default-constructed value has a null Code, which prints as an empty string, the
            // same as Empty.
            return Code ?? string.Empty;
        }
        
        public static bool operator ==(SerialNumber left, SerialNumber right)
        {
            // Goes through the static object.Equals, which boxes both values and ends in the
            // Equals(object) override above.
            return Equals(left, right);
        }

        public static bool operator !=(SerialNumber left, SerialNumber right)
        {
            return !Equals(left, right);
        }
        

        public static SerialNumber Parse(string code)
        {
            string[] parts = code.Split('-');

            //Attempt to normalize partial component Ids. 
            string[] normalizedParts = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                string intStr = new string(parts[i].Where(c => char.IsDigit(c)).ToArray());
                if (int.TryParse(intStr, out int num))
                {
                    normalizedParts[i] = num.ToString().PadLeft(4, '0');
                }
            }

            SerialNumber serialNumber = new SerialNumber(code);
            return serialNumber;
        }

        public static SerialNumber Empty => new SerialNumber(string.Empty);
    }
}
