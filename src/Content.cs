/*
 * Static entry points for GDK's content serialization. Callers register serializer and
 * deserializer callbacks for a pair of GType and MIME type, then run an async conversion between a
 * GLib stream and a GLib.Value. Each async call is paired with its Finish method, which is called
 * with the GLib.IAsyncResult passed to the callback; Finish reports success and turns a native
 * GError into a GLib.GException. Managed callbacks are wrapped in delegates that native code can
 * call. Async callbacks are kept alive until they have been called once. Registered callbacks are
 * held by a GCHandle, and releasing it is left to DestroyHelper.NotifyHandler.
 */
namespace Gdk {

	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;

	[ExcludeFromCodeCoverage]
	public class Content {

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_deserialize_async(IntPtr stream, IntPtr mime_type, IntPtr type, int io_priority, IntPtr cancellable, GLibSharp.AsyncReadyCallbackNative cb, IntPtr user_data);

		static d_gdk_content_deserialize_async gdk_content_deserialize_async = FuncLoader.LoadFunction<d_gdk_content_deserialize_async>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserialize_async"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_g_intern_string([MarshalAs (UnmanagedType.LPUTF8Str)] string str);

		/// <summary>
		/// Loaded from the Gio library, unlike the Gdk functions in this class.
		/// </summary>
		static d_g_intern_string g_intern_string = FuncLoader.LoadFunction<d_g_intern_string>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gio), "g_intern_string"));

		public static void DeserializeAsync(GLib.InputStream stream, string mime_type, GLib.GType type, int io_priority, GLib.Cancellable cancellable, GLib.AsyncReadyCallback cb) 
		{
			// GDK keeps the MIME type pointer for the whole operation, so it gets an interned
			// string, which is never freed.
			IntPtr native_mime_type = g_intern_string (mime_type);
			GLibSharp.AsyncReadyCallbackWrapper cbWrapper = new GLibSharp.AsyncReadyCallbackWrapper (cb);
			// PersistUntilCalled keeps the wrapper from being collected while GDK still holds its
			// native delegate, until the callback has run once.
			cbWrapper.PersistUntilCalled ();
			// user_data is zero because the managed callback is reached through the wrapper's
			// delegate and not through a data pointer; type.Val passes the raw GType value.
			gdk_content_deserialize_async(stream == null ? IntPtr.Zero : ((stream) as GLib.Object).Handle, native_mime_type, type.Val, io_priority, cancellable == null ? IntPtr.Zero : ((cancellable) as GLib.Object).Handle, cbWrapper.NativeDelegate, IntPtr.Zero);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_gdk_content_deserialize_finish(IntPtr result, IntPtr value, out IntPtr error);

		static d_gdk_content_deserialize_finish gdk_content_deserialize_finish = FuncLoader.LoadFunction<d_gdk_content_deserialize_finish>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_deserialize_finish"));

		public static bool DeserializeFinish(GLib.IAsyncResult result, out GLib.Value value) 
		{
			// Scratch space for the native GValue out-parameter, zeroed as GDK expects an unset
			// value; it is freed once the value has been copied into a managed struct.
			IntPtr native_value = System.Runtime.InteropServices.Marshal.AllocHGlobal (System.Runtime.InteropServices.Marshal.SizeOf<GLib.Value> ());
			Marshal.StructureToPtr (new GLib.Value (), native_value, false);
			IntPtr error = IntPtr.Zero;
			// A result that is a GLib.Object passes its Handle directly, any other result is cast
			// to GLib.AsyncResultAdapter, and a null result becomes a zero pointer.
			bool raw_ret = gdk_content_deserialize_finish(result == null ? IntPtr.Zero : (((result) is GLib.Object) ? (result as GLib.Object).Handle : (result as GLib.AsyncResultAdapter).Handle), native_value, out error);
			value = native_value == IntPtr.Zero ? new GLib.Value () : (GLib.Value) Marshal.PtrToStructure (native_value, typeof (GLib.Value));
			// The buffer is freed before any exception is thrown, so a failed finish does not leak
			// it; value has already been assigned by then.
			System.Runtime.InteropServices.Marshal.FreeHGlobal (native_value);
			if (error != IntPtr.Zero)
				throw new GLib.GException (error);
			return raw_ret;
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_register_deserializer(IntPtr mime_type, IntPtr type, GdkSharp.ContentDeserializeFuncNative deserialize, IntPtr data, GLib.DestroyNotify notify);

		static d_gdk_content_register_deserializer gdk_content_register_deserializer = FuncLoader.LoadFunction<d_gdk_content_register_deserializer>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_register_deserializer"));

		public static void RegisterDeserializer(string mime_type, GLib.GType type, Gdk.ContentDeserializeFunc deserialize) 
		{
			// The duplicated MIME string is freed as soon as the native registration call returns.
			IntPtr native_mime_type = GLib.Marshaller.StringToPtrGStrdup (mime_type);
			GdkSharp.ContentDeserializeFuncWrapper deserialize_wrapper = new GdkSharp.ContentDeserializeFuncWrapper (deserialize);
			IntPtr native_data;
			GLib.DestroyNotify native_notify;
			// A null callback passes no data and no notify, but the wrapper's native delegate is
			// still sent to GDK.
			if (deserialize == null) {
				native_data = IntPtr.Zero;
				native_notify = null;
			} else {
				// The GCHandle keeps the wrapper and its native delegate alive for native code;
				// DestroyHelper.NotifyHandler is passed as the notify that receives this handle.
				native_data = (IntPtr)GCHandle.Alloc (deserialize_wrapper);
				native_notify = GLib.DestroyHelper.NotifyHandler;
			}
			gdk_content_register_deserializer(native_mime_type, type.Val, deserialize_wrapper.NativeDelegate, native_data, native_notify);
			GLib.Marshaller.Free (native_mime_type);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_register_serializer(IntPtr type, IntPtr mime_type, GdkSharp.ContentSerializeFuncNative serialize, IntPtr data, GLib.DestroyNotify notify);

		static d_gdk_content_register_serializer gdk_content_register_serializer = FuncLoader.LoadFunction<d_gdk_content_register_serializer>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_register_serializer"));

		/// <summary>
		/// Works like RegisterDeserializer, except that the native call takes the GType before the
		/// MIME type.
		/// </summary>
		public static void RegisterSerializer(GLib.GType type, string mime_type, Gdk.ContentSerializeFunc serialize) 
		{
			IntPtr native_mime_type = GLib.Marshaller.StringToPtrGStrdup (mime_type);
			GdkSharp.ContentSerializeFuncWrapper serialize_wrapper = new GdkSharp.ContentSerializeFuncWrapper (serialize);
			IntPtr native_data;
			GLib.DestroyNotify native_notify;
			if (serialize == null) {
				native_data = IntPtr.Zero;
				native_notify = null;
			} else {
				native_data = (IntPtr)GCHandle.Alloc (serialize_wrapper);
				native_notify = GLib.DestroyHelper.NotifyHandler;
			}
			gdk_content_register_serializer(type.Val, native_mime_type, serialize_wrapper.NativeDelegate, native_data, native_notify);
			GLib.Marshaller.Free (native_mime_type);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_content_serialize_async(IntPtr stream, IntPtr mime_type, IntPtr value, int io_priority, IntPtr cancellable, GLibSharp.AsyncReadyCallbackNative cb, IntPtr user_data);

		static d_gdk_content_serialize_async gdk_content_serialize_async = FuncLoader.LoadFunction<d_gdk_content_serialize_async>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_serialize_async"));

		public static void SerializeAsync(GLib.OutputStream stream, string mime_type, GLib.Value value, int io_priority, GLib.Cancellable cancellable, GLib.AsyncReadyCallback cb) 
		{
			// Interned, as in DeserializeAsync.
			IntPtr native_mime_type = g_intern_string (mime_type);
			// The value is copied into unmanaged memory, and that memory is freed as soon as the
			// start call returns.
			IntPtr native_value = GLib.Marshaller.StructureToPtrAlloc (value);
			GLibSharp.AsyncReadyCallbackWrapper cbWrapper = new GLibSharp.AsyncReadyCallbackWrapper (cb);
			cbWrapper.PersistUntilCalled ();
			gdk_content_serialize_async(stream == null ? IntPtr.Zero : ((stream) as GLib.Object).Handle, native_mime_type, native_value, io_priority, cancellable == null ? IntPtr.Zero : ((cancellable) as GLib.Object).Handle, cbWrapper.NativeDelegate, IntPtr.Zero);
			Marshal.FreeHGlobal (native_value);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_gdk_content_serialize_finish(IntPtr result, out IntPtr error);

		static d_gdk_content_serialize_finish gdk_content_serialize_finish = FuncLoader.LoadFunction<d_gdk_content_serialize_finish>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_content_serialize_finish"));

		public static bool SerializeFinish(GLib.IAsyncResult result) 
		{
			IntPtr error = IntPtr.Zero;
			// Resolves the result handle as DeserializeFinish does; if an error is set, it is
			// thrown as GLib.GException and nothing is returned.
			bool raw_ret = gdk_content_serialize_finish(result == null ? IntPtr.Zero : (((result) is GLib.Object) ? (result as GLib.Object).Handle : (result as GLib.AsyncResultAdapter).Handle), out error);
			if (error != IntPtr.Zero)
				throw new GLib.GException (error);
			return raw_ret;
		}

		/// <summary>
		/// Public constructor for a class whose other members are all static.
		/// </summary>
		public Content() {}

	}
}
