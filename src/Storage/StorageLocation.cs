/*
 * Names three storage sources; the enum is internal, so only code within this assembly can use it.
 */
using System.Reflection;

namespace Storage
{
	internal enum StorageLocation
	{
		[Obfuscation(Exclude = true, StripAfterObfuscation = false)]
		Inbuilt,
		[Obfuscation(Exclude = true, StripAfterObfuscation = false)]
		ExternalAssembly,
		[Obfuscation(Exclude = true, StripAfterObfuscation = false)]
		HDD
	}
}
