namespace Twaddle.Common.Twitter.Types
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using Twaddle.Common.Twitter.Types.XmlConverter;
    using Twaddle.Interface.Twitter;

    /// <summary>
    /// Hands out deserialisers that turn service XML into the interface types, caching one
    /// XmlSerializer per requested type.
    /// </summary>
    public static class XmlSerialiserFactory
    {
        // We only need these maps because the serialiser ignores any namespace prefixes that are on the start XmlElement.
        // If the perhaps new API added some extra field then we wouldn't even be able to detect that with this approach, it was simpler
        // to just create the hardcoded maps than expect an upgrade of code compared to doing some extra field definition.

        private static Dictionary<Type, IXmlConverter> fConverter =
            new Dictionary<Type, IXmlConverter>();

        /// <summary>
        /// Keyed by the requested interface type, while each serializer is built for the
        /// converter's concrete envelope type.
        /// </summary>
        private static Dictionary<Type, XmlSerializer> fSerialiser =
            new Dictionary<Type, XmlSerializer>();

        static XmlSerialiserFactory()
        {
            // We use envelope (or decorator) classes as the xml serialiser can't deserialise in to a generic class type (unless it supports List<T>?).
            // These envelope classes are converted to the base types (e.g. IStatus).
            fConverter[typeof(IStatus)] = new StatusConverter();
            fConverter[typeof(IUser)] = new UserConverter();
            fConverter[typeof(IUserWithStatus)] = new UserWithStatusConverter();
            fConverter[typeof(IDirectMessage)] = new DirectMessageConverter();
            fConverter[typeof(IUserWithStatus[])] = new UserWithStatusListConverter();
            fConverter[typeof(IDirectMessage[])] = new DirectMessageListConverter();
            fConverter[typeof(IStatus[])] = new StatusListConverter();
        }

        public static IXmlDeserialiser<TUnderlyingType> Get<TUnderlyingType>()
            where TUnderlyingType : class
        {
            // Get and cache the XmlSerializer for the envelope type
            XmlSerializer serialiser = null;
            IXmlConverter converter = null;

            // Serializer construction is costly and the cache is shared, so lookup and creation
            // happen under one lock.
            lock (fSerialiser)
            {
                Type type = typeof(TUnderlyingType);
                // Throws KeyNotFoundException for any type not registered in the static
                // constructor.
                converter = fConverter[type];
                if(!fSerialiser.TryGetValue(type, out serialiser))
                {
                    serialiser = new XmlSerializer(converter.ConcreteType);
                    fSerialiser[type] = serialiser;
                }
            }

            return new Deserialiser<TUnderlyingType>(serialiser, converter);
        }

        private class Deserialiser<TUnderlyingType> : IXmlDeserialiser<TUnderlyingType>
            where TUnderlyingType : class
        {
            private XmlSerializer fSerialiser;
            private IXmlConverter fConverter;

            public Deserialiser(XmlSerializer serialiser, IXmlConverter converter)
            {
                fSerialiser = serialiser;
                fConverter = converter;
            }

            public TUnderlyingType Deserialise(string input)
            {
                using (StringReader reader = new StringReader(input))
                {
                    object deserialised = fSerialiser.Deserialize(reader);
                    // The converter unwraps the envelope object into the interface type or array
                    // requested.
                    return (TUnderlyingType)fConverter.Convert(deserialised);
                }
            }

            public void Dispose() { }
        }
    }
}
