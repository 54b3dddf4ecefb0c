/*
 * Wraps a native GDK focus event and reads its In flag and GType through native functions looked
 * up by name when the static fields initialize.
 */
using System;
using GLib;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Gdk {
	[ExcludeFromCodeCoverage]
	public class FocusEvent : Gdk.Event {
		public FocusEvent(IntPtr raw) : base(raw) {}

		public bool In {
			get {
				// Read from native code on each access, not cached.
				return gdk_focus_event_get_in(Handle);
			}
		}

		public static new GLib.GType GType { 
			get {
				// new hides Gdk.Event's GType so this subclass reports its own registered type.
				IntPtr raw_ret = gdk_focus_event_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_gdk_focus_event_get_in(IntPtr raw);
		static d_gdk_focus_event_get_in gdk_focus_event_get_in = FuncLoader.LoadFunction<d_gdk_focus_event_get_in>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_focus_event_get_in"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_focus_event_get_type();
		static d_gdk_focus_event_get_type gdk_focus_event_get_type = FuncLoader.LoadFunction<d_gdk_focus_event_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_focus_event_get_type"));

	}
}
