using System;

namespace MelvaBex.Bcl.Core.Utilities
{
    /// <summary>
    /// Holds display text attached to an enum field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAttribute : Attribute
    {
        public TextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
