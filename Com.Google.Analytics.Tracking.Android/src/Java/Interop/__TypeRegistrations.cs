/*
 * Registers an empty set of Java package mappings with the runtime type manager, and offers a
 * lookup from a mapping table to a managed Type.
 */
using System;

namespace Java.Interop {

	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
					new string[] { },
					new Converter<string, Type>[] { });
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string fullName = TypeManager.LookupTypeMapping (mappings, javaType);
			if (fullName == null)
				return null;
			return Type.GetType (fullName);
		}
	}
}
