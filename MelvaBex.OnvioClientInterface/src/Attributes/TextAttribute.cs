using System;
using System.Linq;
using MelvaBex.OnvioClientInterface.Enumerations;

namespace MelvaBex.OnvioClientInterface.Attributes
{
	/// <summary>
	/// Holds display text attached to an enum field, such as a header value or a validation
	/// message.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAttribute : Attribute
	{
		public TextAttribute(string text)
		{
			if(string.IsNullOrWhiteSpace(text))
				throw new ArgumentNullException("text");

			Text = text;
		}
		public string Text { get; private set; }


		/// <summary>
		/// The member is looked up on the code's own enum type. A member with no Text attribute
		/// throws instead of returning null.
		/// </summary>
		public static string GetTextFromAttribute(Enum code)
		{
			var memberInfo = code.GetType().GetMember(code.ToString());
			var attributes = memberInfo.FirstOrDefault().GetCustomAttributes(typeof(TextAttribute), false);
			return ((TextAttribute) attributes[0]).Text;
		}
	}
}
