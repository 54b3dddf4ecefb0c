/*
 * Wraps a native GDK draw context as a GLib.Object and exposes its display, its surface and the
 * frame calls used around drawing. Each member passes the object's Handle to a native function.
 * Each function's delegate is looked up by name in the Gdk library and stored in a static field,
 * so every lookup happens once, when the class's static fields are initialized. Object-valued
 * results go through GLib.Object.GetObject, while the frame region is wrapped directly. BeginFrame
 * and EndFrame bracket a frame, and IsInFrame and FrameRegion report on that state.
 */
using System;
using GLib;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Gdk {
	[ExcludeFromCodeCoverage]
	public class DrawContext : GLib.Object {
		/// <summary>
		/// Wraps an existing native instance by handing the pointer to the base class as it is.
		/// </summary>
		public DrawContext(IntPtr raw) : base(raw) {}
		/// <summary>
		/// Gives subclasses a native object: the base starts with no handle, then
		/// CreateNativeObject builds one with no construct properties.
		/// </summary>
		protected DrawContext() : base (IntPtr.Zero)
		{
			CreateNativeObject (new string[0], new GLib.Value[0]);
		}

		[GLib.Property ("display")]
		public Gdk.Display Display {
			get {
				// GetObject maps the returned pointer to its managed wrapper, and the as cast
				// yields null if that wrapper is not a Gdk.Display.
				return GLib.Object.GetObject (gdk_draw_context_get_display(Handle)) as Gdk.Display;
			}
		}

		[GLib.Property ("surface")]
		public Gdk.Surface Surface {
			get {
				return GLib.Object.GetObject (gdk_draw_context_get_surface(Handle)) as Gdk.Surface;
			}
		}
		[Obsolete]
		public void BeginFrame(Cairo.Region region) {
			// A null region is passed to native code as a null pointer instead of being
			// dereferenced.
			gdk_draw_context_begin_frame (Handle, region == null ? IntPtr.Zero : region.Handle);
		}

		[Obsolete]
		public void EndFrame() {
			gdk_draw_context_end_frame (Handle);
		}

		/// <summary>
		/// A new Cairo.Region wrapper is built around the returned pointer on every read; outside a
		/// frame the pointer is null and so is the result.
		/// </summary>
		[Obsolete]
		public Cairo.Region FrameRegion { 
			get {
				IntPtr raw_ret = gdk_draw_context_get_frame_region (Handle);
				return raw_ret == IntPtr.Zero ? null : new Cairo.Region (raw_ret);
			}
		}

		[Obsolete]
		public bool IsInFrame { 
			get {
				// The bool return uses default interop marshalling, a 4-byte value, which matches
				// the int-sized gboolean.
				return gdk_draw_context_is_in_frame (Handle);
			}
		}

		public static new GLib.GType GType { 
			get {
				// Queried from native code on every read; new hides the inherited GType so this
				// class reports its own type.
				IntPtr raw_ret = gdk_draw_context_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_draw_context_get_display(IntPtr raw);
		static d_gdk_draw_context_get_display gdk_draw_context_get_display = FuncLoader.LoadFunction<d_gdk_draw_context_get_display>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_get_display"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_draw_context_get_surface(IntPtr raw);
		static d_gdk_draw_context_get_surface gdk_draw_context_get_surface = FuncLoader.LoadFunction<d_gdk_draw_context_get_surface>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_get_surface"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_draw_context_begin_frame(IntPtr raw, IntPtr region);
		static d_gdk_draw_context_begin_frame gdk_draw_context_begin_frame = FuncLoader.LoadFunction<d_gdk_draw_context_begin_frame>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_begin_frame"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_draw_context_end_frame(IntPtr raw);
		static d_gdk_draw_context_end_frame gdk_draw_context_end_frame = FuncLoader.LoadFunction<d_gdk_draw_context_end_frame>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_end_frame"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_draw_context_get_frame_region(IntPtr raw);
		static d_gdk_draw_context_get_frame_region gdk_draw_context_get_frame_region = FuncLoader.LoadFunction<d_gdk_draw_context_get_frame_region>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_get_frame_region"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_gdk_draw_context_is_in_frame(IntPtr raw);
		static d_gdk_draw_context_is_in_frame gdk_draw_context_is_in_frame = FuncLoader.LoadFunction<d_gdk_draw_context_is_in_frame>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_is_in_frame"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_draw_context_get_type();
		static d_gdk_draw_context_get_type gdk_draw_context_get_type = FuncLoader.LoadFunction<d_gdk_draw_context_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_draw_context_get_type"));

	}
}
