/*
 * Declares a WCF service contract whose single operation takes one byte array and returns another.
 */
using System.Reflection;
using System.ServiceModel;

[ServiceContract]
[Obfuscation(Exclude = true, StripAfterObfuscation = false)]
public interface IExportService
{
	[OperationContract]
	[Obfuscation(Exclude = true, StripAfterObfuscation = false)]
	byte[] ProcessPayload(byte[] data);
}
