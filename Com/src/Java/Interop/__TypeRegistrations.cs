/*
 * Registers an empty set of Java package mappings with TypeManager, and offers Lookup to turn a
 * Java type name into a managed Type.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[] { }, new Converter<string, Type> [] { });
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			var managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			// A missing mapping yields null; otherwise Type.GetType resolves the mapped name.
			return managedType == null ? null : Type.GetType (managedType);
		}
	}
}
