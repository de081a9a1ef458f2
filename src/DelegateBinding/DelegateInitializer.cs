using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace DelegateBinding
{
	internal class DelegateInitializer
	{
		internal delegate void ObjectCallback(object o);

		internal static object module;

		internal static object instance;

		internal static void InitializeDelegates(int typemdt)
		{
			Type type = ((Module)module).ResolveType(33554432 + typemdt);
			FieldInfo[] fields = type.GetFields();
			foreach (FieldInfo fieldInfo in fields)
			{
				MethodInfo methodInfo = (MethodInfo)((Module)module).ResolveMethod(fieldInfo.MetadataToken + 100663296);
				fieldInfo.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(type, methodInfo));
			}
		}

		public DelegateInitializer()
			: base()
		{
		}

		static DelegateInitializer()
		{
			module = typeof(DelegateInitializer).Assembly.ManifestModule;
		}
	}
}
