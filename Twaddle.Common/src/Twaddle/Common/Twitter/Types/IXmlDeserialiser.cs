/*
 * Contract that builds a TUnderlyingType instance from an input string; implementations are
 * disposable.
 */
using System;

namespace Twaddle.Common.Twitter.Types
{
	public interface IXmlDeserialiser<TUnderlyingType> : IDisposable
		where TUnderlyingType : class
	{
		TUnderlyingType Deserialise (string input);
	}
}
