using System;

namespace Java.Interop {
	/// <summary>
	/// Maps Java class names in the com/ralvato/soma package to managed types, for types that have
	/// no registered wrapper of their own.
	/// </summary>
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			string[] packages = new string[] {
				"com/ralvato/soma",
			};

			TypeManager.RegisterPackages (packages, new global::System.Converter<string, global::System.Type>[] {
				lookup_com_ralvato_soma_package,
			});
		}

		/// <summary>
		/// Returns null when the Java name has no mapping or the managed type cannot be loaded.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			return type == null ? null : Type.GetType (type);
		}
		static Type lookup_com_ralvato_soma_package (string klass)
		{
			// The mapping table is built lazily, on the first lookup.
			if (package_com_ralvato_soma_mappings == null) {
				// Each entry is "javaName:ManagedType". The nested Java class uses '$' in its
				// name.
				package_com_ralvato_soma_mappings = new string [] {
					"com/ralvato/soma/VideoInterface$VideoState:Com.Ralvato.Soma.VideoInterfaceVideoState",
				};
			}
			return Lookup (package_com_ralvato_soma_mappings, klass);
		}
		static string[] package_com_ralvato_soma_mappings;
	}
}
