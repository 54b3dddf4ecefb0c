namespace Gdk {

	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Loads each native library once and keeps its handle; GDK 4 lives in the GTK 4 library.
	/// A library that cannot be loaded throws, so the class that asked fails to initialise.
	/// </summary>
	internal static class GLibrary {
		static readonly Dictionary<Library, string> names = new Dictionary<Library, string> {
			{ Library.Gdk, "libgtk-4.so.1" },
			{ Library.Gio, "libgio-2.0.so.0" },
		};

		static readonly Dictionary<Library, IntPtr> handles = new Dictionary<Library, IntPtr> ();

		public static IntPtr Load (Library library)
		{
			lock (handles) {
				if (!handles.TryGetValue (library, out IntPtr handle))
					handles [library] = handle = NativeLibrary.Load (names [library]);
				return handle;
			}
		}
	}
}
