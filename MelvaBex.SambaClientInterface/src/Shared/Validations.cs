using System;

namespace MelvaBex.SambaClientInterface.Shared
{
    public static class Validations
    {
        /// <summary>
        /// Never returns false: a bad value throws, so the return value is always true.
        /// </summary>
        public static bool IsValidGuid(string guid)
        {
            ValidateStringIsNotNullOrEmpty(guid);

            Guid myGuid;
            var isValidGuidString = Guid.TryParse(guid, out myGuid);

            if (!isValidGuidString)
            {
                throw new ArgumentException("The argument value must be a Guid.");
            }

            // The all-zero Guid parses successfully but is still rejected.
            if (myGuid.Equals(Guid.Empty))
            {
                throw new ArgumentException("Guid value can't be empty.");
            }

            return true;
        }

        /// <summary>
        /// This method is used to find null or empty values in Text or string.
        /// </summary>
        /// <param name="text"> string parameter</param>
        public static void ValidateStringIsNotNullOrEmpty(string text)
        {
            // IsNullOrWhiteSpace already covers null and empty, so whitespace-only input is
            // rejected too.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("The argument value cannot be null or empty string.");
            }
        }

        /// <summary>
        /// This method checks that an int value lies within the given range.
        /// </summary>
        /// <param name="value"> int value parameter</param>
        /// <param name="firstElement"> First element is the starting int value.</param>
        /// <param name="lastElement"> Last element is the end int value.</param>
        public static void ValidateIntRange(int value, int firstElement, int lastElement)
        {
            if (lastElement < firstElement)
            {
                throw new ArgumentException("Invalid range.");
            }

            // Both ends are inclusive; for example a range of 1 to 12 accepts 1 and 12 but rejects
            // 13.
            if (value < firstElement || value > lastElement)
            {
                throw new ArgumentException("Value out of range.");
            }
        }
    }
}
