// Part of the KactusDiscovery stand-in: Mono's WCF hands an operation's [ServiceKnownType] types to
// the serializer only for asynchronous operations. This behavior hands each operation its own
// KnownTypes; the client factory and the stand-in server's endpoint both apply it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public KnownTypesOperationBehavior(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, (knownTypes ?? new Type[0]).Union(operacion.KnownTypes).ToList());
        }

        public static void Aplicar(ContractDescription contrato)
        {
            foreach (var operacion in contrato.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new KnownTypesOperationBehavior(operacion));
            }
        }
    }
}
