using System;
using System.Text;

namespace Cobalt.Infrastructure.Logging.Trmr
{
    /// <summary>
    /// A reusable Hashtable key built from parts: reset, append, then complete. Keys are equal
    /// when their completed texts are equal.
    /// </summary>
    internal class CacheKey
    {
        private StringBuilder mBuffer = new StringBuilder();
        private string mText;

        public void reset()
        {
            mBuffer.Length = 0;
            mText = null;
        }

        /// <summary>
        /// A null part appends nothing.
        /// </summary>
        public void append(string part)
        {
            mBuffer.Append(part);
        }

        public void append(char part)
        {
            mBuffer.Append(part);
        }

        /// <summary>
        /// Fixes the text that Equals and GetHashCode use.
        /// </summary>
        public void complete()
        {
            mText = mBuffer.ToString();
        }

        public override bool Equals(object obj)
        {
            CacheKey other = obj as CacheKey;
            return other != null && string.Equals(mText, other.mText);
        }

        public override int GetHashCode()
        {
            return mText == null ? 0 : mText.GetHashCode();
        }
    }
}
