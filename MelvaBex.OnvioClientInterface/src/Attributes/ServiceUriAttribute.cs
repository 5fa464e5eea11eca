/*
 * Marks a field with a service URI string, and the constructor throws ArgumentNullException when
 * the string is null, empty or whitespace.
 */
using System;

namespace MelvaBex.OnvioClientInterface.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ServiceUriAttribute : Attribute
	{
		public ServiceUriAttribute(string uri)
		{
			if(string.IsNullOrWhiteSpace(uri))
				throw new ArgumentNullException("uri");

			this.Uri = uri;
		}
		public string Uri { get; private set; }
	}
}
