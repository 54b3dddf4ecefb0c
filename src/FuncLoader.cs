namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Resolves native functions by name; a missing symbol throws, so the class whose static
	/// field asked fails to initialise.
	/// </summary>
	internal static class FuncLoader {
		public static IntPtr GetProcAddress (IntPtr library, string function)
		{
			return NativeLibrary.GetExport (library, function);
		}

		public static T LoadFunction<T> (IntPtr procAddress)
		{
			return Marshal.GetDelegateForFunctionPointer<T> (procAddress);
		}
	}
}
