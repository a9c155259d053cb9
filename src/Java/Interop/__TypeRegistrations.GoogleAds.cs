/*
 * Registers an empty set of Java package mappings with TypeManager and resolves mapped Java names
 * to Types.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Interop {
	class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string []{}, new Converter <string, Type> []{});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			// GetType(t, false) returns null instead of throwing when the name does not resolve.
			return t == null ? null : Type.GetType (t, false);
		}
	}
}
