using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF (net.tcp, sin seguridad) al servicio del servidor (host:puerto)
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + servidor + "/" + servicio);
            // Must run before CreateChannel, because operation behaviors are applied when the
            // factory opens.
            KnownTypesSerializer.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }

    /// <summary>
    /// Mono arma el serializador de cada operacion sin los tipos de sus [ServiceKnownType];
    /// este comportamiento se los pasa. Se usa en el cliente y en el servidor.
    /// </summary>
    public class KnownTypesSerializer : DataContractSerializerOperationBehavior
    {
        private readonly IList<Type> operationKnownTypes;

        private KnownTypesSerializer(OperationDescription operation) : base(operation)
        {
            operationKnownTypes = operation.KnownTypes;
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                // The default behavior is removed first so it cannot also supply a serializer for
                // the operation.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializer(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Adds the operation's own known types to the ones WCF passes in.
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(operationKnownTypes));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(operationKnownTypes));
        }
    }
}
