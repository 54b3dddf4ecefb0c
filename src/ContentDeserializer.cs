/*
 * Wraps a native GDK content deserializer, a GLib.Object that is also a GLib async result. Its
 * getters return the input stream, MIME type, I/O priority, cancellable and GType, and each one is
 * fetched from native code on every read. Value reads and writes the native GValue that holds the
 * result, and ReturnSuccess or ReturnError report the outcome. TaskData and SetTaskData handle a
 * native data pointer together with its destroy notify. The IAsyncResult region answers through
 * Gio's generic async-result functions, called on the same handle.
 */
namespace Gdk {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;

	[ExcludeFromCodeCoverage]
	public class ContentDeserializer : GLib.Object, GLib.IAsyncResult {

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_cancellable(IntPtr raw);

		static d_gdk_content_deserializer_get_cancellable gdk_content_deserializer_get_cancellable = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_cancellable>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_cancellable"));

		public GLib.Cancellable Cancellable {
			get {
				IntPtr raw_ret = gdk_content_deserializer_get_cancellable(Handle);
				// Without the owned flag, GetObject treats the returned pointer as borrowed,
				// unlike SourceObject below; the as-cast yields null for anything that is not a
				// GLib.Cancellable.
				GLib.Cancellable ret = GLib.Object.GetObject(raw_ret) as GLib.Cancellable;
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_gtype(IntPtr raw);

		static d_gdk_content_deserializer_get_gtype gdk_content_deserializer_get_gtype = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_gtype>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_gtype"));

		public GLib.GType Gtype { 
			get {
				// The GType stored in this deserializer, which is separate from the static GType
				// of the class itself.
				IntPtr raw_ret = gdk_content_deserializer_get_gtype(Handle);
				var ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_input_stream(IntPtr raw);

		static d_gdk_content_deserializer_get_input_stream gdk_content_deserializer_get_input_stream = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_input_stream>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_input_stream"));

		public GLib.InputStream InputStream {
			get {
				IntPtr raw_ret = gdk_content_deserializer_get_input_stream(Handle);
				// Borrowed, like Cancellable.
				GLib.InputStream ret = GLib.Object.GetObject(raw_ret) as GLib.InputStream;
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_mime_type(IntPtr raw);

		static d_gdk_content_deserializer_get_mime_type gdk_content_deserializer_get_mime_type = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_mime_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_mime_type"));

		public string MimeType {
			get {
				IntPtr raw_ret = gdk_content_deserializer_get_mime_type(Handle);
				// The UTF-8 text is copied into a managed string, and the native string is not
				// freed here.
				string ret = GLib.Marshaller.Utf8PtrToString (raw_ret);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate int d_gdk_content_deserializer_get_priority(IntPtr raw);

		static d_gdk_content_deserializer_get_priority gdk_content_deserializer_get_priority = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_priority>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_priority"));

		public int Priority {
			get {
				// The I/O priority, returned unchanged as a plain int.
				int raw_ret = gdk_content_deserializer_get_priority(Handle);
				int ret = raw_ret;
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_task_data(IntPtr raw);

		static d_gdk_content_deserializer_get_task_data gdk_content_deserializer_get_task_data = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_task_data>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_task_data"));

		public IntPtr TaskData {
			get {
				// Returned without marshalling; its meaning depends on whoever set it.
				IntPtr raw_ret = gdk_content_deserializer_get_task_data(Handle);
				IntPtr ret = raw_ret;
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_user_data(IntPtr raw);

		static d_gdk_content_deserializer_get_user_data gdk_content_deserializer_get_user_data = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_user_data>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_user_data"));

		public IntPtr UserData {
			get {
				// This property calls the GDK deserializer getter, while the explicit
				// GLib.IAsyncResult.UserData below calls Gio's g_async_result_get_user_data.
				IntPtr raw_ret = gdk_content_deserializer_get_user_data(Handle);
				IntPtr ret = raw_ret;
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_value(IntPtr raw);

		static d_gdk_content_deserializer_get_value gdk_content_deserializer_get_value = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_value>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_value"));

		public GLib.Value Value {
			get {
				IntPtr raw_ret = gdk_content_deserializer_get_value(Handle);
				// A zero pointer yields a default Value; otherwise the native GValue is copied by
				// value, so changes to the copy do not reach native code: set the result instead.
				GLib.Value ret = raw_ret == IntPtr.Zero ? new GLib.Value () : (GLib.Value) System.Runtime.InteropServices.Marshal.PtrToStructure (raw_ret, typeof (GLib.Value));
				return ret;
			}
			set {
				// The native GValue, still empty, takes over what the managed value holds.
				System.Runtime.InteropServices.Marshal.StructureToPtr (value, gdk_content_deserializer_get_value (Handle), false);
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_deserializer_return_error(IntPtr raw, IntPtr error);

		static d_gdk_content_deserializer_return_error gdk_content_deserializer_return_error = FuncLoader.LoadFunction<d_gdk_content_deserializer_return_error>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_return_error"));

		public void ReturnError(IntPtr error) 
		{
			// error is a raw GError pointer, passed to native code as it is.
			gdk_content_deserializer_return_error(Handle, error);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_deserializer_return_success(IntPtr raw);

		static d_gdk_content_deserializer_return_success gdk_content_deserializer_return_success = FuncLoader.LoadFunction<d_gdk_content_deserializer_return_success>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_return_success"));

		public void ReturnSuccess() 
		{
			// Reports completion with only the handle; the result itself is whatever has been
			// written through Value.
			gdk_content_deserializer_return_success(Handle);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_deserializer_set_task_data(IntPtr raw, IntPtr data, GLib.DestroyNotify notify);

		static d_gdk_content_deserializer_set_task_data gdk_content_deserializer_set_task_data = FuncLoader.LoadFunction<d_gdk_content_deserializer_set_task_data>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_set_task_data"));

		public void SetTaskData(IntPtr data, GLib.DestroyNotify notify) 
		{
			// The notify delegate goes straight to native code, with no wrapper and no GCHandle.
			gdk_content_deserializer_set_task_data(Handle, data, notify);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_content_deserializer_get_type();

		static d_gdk_content_deserializer_get_type gdk_content_deserializer_get_type = FuncLoader.LoadFunction<d_gdk_content_deserializer_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserializer_get_type"));

		/// <summary>
		/// Hides the base GType and asks native code for the registered type on each read.
		/// </summary>
		public static new GLib.GType GType { 
			get {
				IntPtr raw_ret = gdk_content_deserializer_get_type();
				var ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		/// <summary>
		/// Wraps an existing native pointer.
		/// </summary>
		public ContentDeserializer(IntPtr raw) : base(raw) {}

		/// <summary>
		/// For subclasses: starts with a zero handle, then CreateNativeObject builds a new native
		/// instance with no property names and no values.
		/// </summary>
		protected ContentDeserializer () : base (IntPtr.Zero)
		{
			CreateNativeObject (new string [0], new GLib.Value[0]);
		}

		#region GLib.IAsyncResult implementor

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_g_async_result_get_source_object(IntPtr raw);

		static d_g_async_result_get_source_object g_async_result_get_source_object = FuncLoader.LoadFunction<d_g_async_result_get_source_object>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gio), "g_async_result_get_source_object"));

		public GLib.Object SourceObject {
			get {
				IntPtr raw_ret = g_async_result_get_source_object(Handle);
				// The source object is wrapped through GetObject, which takes over the reference
				// that the native call hands back.
				GLib.Object ret = GLib.Object.GetObject(raw_ret, true);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_g_async_result_get_user_data(IntPtr raw);

		static d_g_async_result_get_user_data g_async_result_get_user_data = FuncLoader.LoadFunction<d_g_async_result_get_user_data>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gio), "g_async_result_get_user_data"));

		/// <summary>
		/// Explicit implementation, reachable only through a GLib.IAsyncResult reference; the
		/// class's own UserData property keeps using the GDK getter.
		/// </summary>
		IntPtr GLib.IAsyncResult.UserData {
			get {
				IntPtr raw_ret = g_async_result_get_user_data(Handle);
				IntPtr ret = raw_ret;
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_g_async_result_is_tagged(IntPtr raw, IntPtr source_tag);

		static d_g_async_result_is_tagged g_async_result_is_tagged = FuncLoader.LoadFunction<d_g_async_result_is_tagged>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gio), "g_async_result_is_tagged"));

		/// <summary>
		/// Passes source_tag unchanged and returns the native answer.
		/// </summary>
		public bool IsTagged(IntPtr source_tag) 
		{
			bool raw_ret = g_async_result_is_tagged(Handle, source_tag);
			bool ret = raw_ret;
			return ret;
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_g_async_result_legacy_propagate_error(IntPtr raw, out IntPtr error);

		static d_g_async_result_legacy_propagate_error g_async_result_legacy_propagate_error = FuncLoader.LoadFunction<d_g_async_result_legacy_propagate_error>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gio), "g_async_result_legacy_propagate_error"));

		public bool LegacyPropagateError() 
		{
			IntPtr error = IntPtr.Zero;
			// Returns the native result when no error comes back; if an error is set, it is thrown
			// as GLib.GException instead.
			bool raw_ret = g_async_result_legacy_propagate_error(Handle, out error);
			bool ret = raw_ret;
			if (error != IntPtr.Zero) throw new GLib.GException (error);
			return ret;
		}

		#endregion
	}
}
