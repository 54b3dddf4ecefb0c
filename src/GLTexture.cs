/*
 * Wraps a GDK texture backed by an OpenGL texture id. It is built either from an existing native
 * pointer or through the obsolete constructor from a GL context, an id, a size and a destroy
 * callback. Native functions are resolved by name into static delegate fields. The two ABI
 * descriptors are derived on first use from Gdk.Texture's and cached in static fields.
 */
using System;
using GLib;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Gdk {
	[ExcludeFromCodeCoverage]
	public class GLTexture : Gdk.Texture {

		public GLTexture(IntPtr raw) : base(raw) {}

		[Obsolete]
		public GLTexture (Gdk.GLContext context, uint id, int width, int height, GLib.DestroyNotify destroy, IntPtr data) : base (IntPtr.Zero)
		{
			// For a managed subclass the object is created through CreateNativeObject with only
			// width and height as construct properties; context, id, destroy and data are not
			// passed on that path.
			if (GetType () != typeof (GLTexture)) {
				var vals = new System.Collections.Generic.List<GLib.Value> ();
				var names = new System.Collections.Generic.List<string> ();
				names.Add ("width");
				vals.Add (new GLib.Value (width));
				names.Add ("height");
				vals.Add (new GLib.Value (height));
				CreateNativeObject (names.ToArray (), vals.ToArray ());
				return;
			}
			// Only an exact GLTexture reaches here; a null context becomes a null pointer.
			Raw = gdk_gl_texture_new(context == null ? IntPtr.Zero : context.Handle, id, width, height, destroy, data);
		}

		static GLib.AbiStruct _class_abi = null;
		public static new GLib.AbiStruct class_abi {
			get {
				// Built on first read by copying Gdk.Texture's class field layout, then reused.
				if (_class_abi == null)
					             _class_abi = new GLib.AbiStruct (Gdk.Texture.class_abi.Fields);
				return _class_abi;
			}
		}

		public void Release() {
			gdk_gl_texture_release (Handle);
		}

		public static new GLib.GType GType { 
			get {
				IntPtr raw_ret = gdk_gl_texture_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_gl_texture_new(IntPtr context, uint id, int width, int height, GLib.DestroyNotify destroy, IntPtr data);
		static d_gdk_gl_texture_new gdk_gl_texture_new = FuncLoader.LoadFunction<d_gdk_gl_texture_new>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_gl_texture_new"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_gl_texture_release(IntPtr raw);
		static d_gdk_gl_texture_release gdk_gl_texture_release = FuncLoader.LoadFunction<d_gdk_gl_texture_release>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_gl_texture_release"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_gl_texture_get_type();
		static d_gdk_gl_texture_get_type gdk_gl_texture_get_type = FuncLoader.LoadFunction<d_gdk_gl_texture_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_gl_texture_get_type"));

		static GLib.AbiStruct _abi_info = null;
		public static new GLib.AbiStruct abi_info {
			get {
				// Same copy-on-first-read and cache pattern as class_abi, based on
				// Gdk.Texture.abi_info.
				if (_abi_info == null)
					             _abi_info = new GLib.AbiStruct (Gdk.Texture.abi_info.Fields);
				return _abi_info;
			}
		}
	}

}
