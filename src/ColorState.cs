/*
 * Wraps GDK's reference-counted color state as a GLib.Opaque. Each native function is bound once,
 * when the type is initialized, to a static delegate looked up by name in the Gdk library. The
 * static properties return the library's predefined color states as non-owning wrappers, while
 * CreateCicpParams, Equal and Equivalent pass an instance's Handle to native code. Ownership
 * follows the Owned flag: Ref takes a native reference only when none is held, Unref drops it only
 * when one is, and the finalizer hands an owned reference to the GLib main loop to be released
 * there.
 */
namespace Gdk {

	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;

	public class ColorState : GLib.Opaque {

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_create_cicp_params(IntPtr raw);

		static d_gdk_color_state_create_cicp_params gdk_color_state_create_cicp_params = FuncLoader.LoadFunction<d_gdk_color_state_create_cicp_params>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_create_cicp_params"));

		/// <summary>
		/// Passing true to GetObject makes the wrapper take over the reference the native call
		/// returns; the as-cast yields null if the object is not a Gdk.CicpParams.
		/// </summary>
		public Gdk.CicpParams CreateCicpParams() 
		{
			return GLib.Object.GetObject(gdk_color_state_create_cicp_params(Handle), true) as Gdk.CicpParams;
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_gdk_color_state_equal(IntPtr raw, IntPtr other);

		static d_gdk_color_state_equal gdk_color_state_equal = FuncLoader.LoadFunction<d_gdk_color_state_equal>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_equal"));

		public bool Equal(Gdk.ColorState other) 
		{
			// A null other is sent as a zero handle, and the result is whatever the native
			// comparison returns; Equivalent below has the same shape.
			return gdk_color_state_equal(Handle, other == null ? IntPtr.Zero : other.Handle);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate bool d_gdk_color_state_equivalent(IntPtr raw, IntPtr other);

		static d_gdk_color_state_equivalent gdk_color_state_equivalent = FuncLoader.LoadFunction<d_gdk_color_state_equivalent>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_equivalent"));

		public bool Equivalent(Gdk.ColorState other) 
		{
			return gdk_color_state_equivalent(Handle, other == null ? IntPtr.Zero : other.Handle);
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_oklab();

		static d_gdk_color_state_get_oklab gdk_color_state_get_oklab = FuncLoader.LoadFunction<d_gdk_color_state_get_oklab>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_oklab"));

		public static Gdk.ColorState Oklab {
			get {
				IntPtr raw_ret = gdk_color_state_get_oklab();
				// The false argument makes a non-owning wrapper, so it takes no native reference
				// and later drops none; a zero pointer becomes null. Oklch, Rec2100Linear,
				// Rec2100Pq, Srgb and SrgbLinear repeat this pattern.
				Gdk.ColorState ret = raw_ret == IntPtr.Zero ? null : (Gdk.ColorState) GLib.Opaque.GetOpaque (raw_ret, typeof (Gdk.ColorState), false);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_oklch();

		static d_gdk_color_state_get_oklch gdk_color_state_get_oklch = FuncLoader.LoadFunction<d_gdk_color_state_get_oklch>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_oklch"));

		public static Gdk.ColorState Oklch {
			get {
				IntPtr raw_ret = gdk_color_state_get_oklch();
				Gdk.ColorState ret = raw_ret == IntPtr.Zero ? null : (Gdk.ColorState) GLib.Opaque.GetOpaque (raw_ret, typeof (Gdk.ColorState), false);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_rec2100_linear();

		static d_gdk_color_state_get_rec2100_linear gdk_color_state_get_rec2100_linear = FuncLoader.LoadFunction<d_gdk_color_state_get_rec2100_linear>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_rec2100_linear"));

		public static Gdk.ColorState Rec2100Linear {
			get {
				IntPtr raw_ret = gdk_color_state_get_rec2100_linear();
				Gdk.ColorState ret = raw_ret == IntPtr.Zero ? null : (Gdk.ColorState) GLib.Opaque.GetOpaque (raw_ret, typeof (Gdk.ColorState), false);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_rec2100_pq();

		static d_gdk_color_state_get_rec2100_pq gdk_color_state_get_rec2100_pq = FuncLoader.LoadFunction<d_gdk_color_state_get_rec2100_pq>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_rec2100_pq"));

		public static Gdk.ColorState Rec2100Pq {
			get {
				IntPtr raw_ret = gdk_color_state_get_rec2100_pq();
				Gdk.ColorState ret = raw_ret == IntPtr.Zero ? null : (Gdk.ColorState) GLib.Opaque.GetOpaque (raw_ret, typeof (Gdk.ColorState), false);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_srgb();

		static d_gdk_color_state_get_srgb gdk_color_state_get_srgb = FuncLoader.LoadFunction<d_gdk_color_state_get_srgb>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_srgb"));

		public static Gdk.ColorState Srgb {
			get {
				IntPtr raw_ret = gdk_color_state_get_srgb();
				Gdk.ColorState ret = raw_ret == IntPtr.Zero ? null : (Gdk.ColorState) GLib.Opaque.GetOpaque (raw_ret, typeof (Gdk.ColorState), false);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_srgb_linear();

		static d_gdk_color_state_get_srgb_linear gdk_color_state_get_srgb_linear = FuncLoader.LoadFunction<d_gdk_color_state_get_srgb_linear>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_srgb_linear"));

		public static Gdk.ColorState SrgbLinear {
			get {
				IntPtr raw_ret = gdk_color_state_get_srgb_linear();
				Gdk.ColorState ret = raw_ret == IntPtr.Zero ? null : (Gdk.ColorState) GLib.Opaque.GetOpaque (raw_ret, typeof (Gdk.ColorState), false);
				return ret;
			}
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_get_type();

		static d_gdk_color_state_get_type gdk_color_state_get_type = FuncLoader.LoadFunction<d_gdk_color_state_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gdk), "gdk_color_state_get_type"));

		/// <summary>
		/// Declared new to hide the base GType; each read asks native code again instead of
		/// caching.
		/// </summary>
		public static new GLib.GType GType { 
			get {
				IntPtr raw_ret = gdk_color_state_get_type();
				var ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		public ColorState(IntPtr raw) : base(raw) {}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gdk_color_state_ref(IntPtr raw);

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gdk_color_state_unref(IntPtr raw);

		static d_gdk_color_state_ref gdk_color_state_ref = FuncLoader.LoadFunction<d_gdk_color_state_ref> (FuncLoader.GetProcAddress (GLibrary.Load (Library.Gdk), "gdk_color_state_ref"));
		static d_gdk_color_state_unref gdk_color_state_unref = FuncLoader.LoadFunction<d_gdk_color_state_unref> (FuncLoader.GetProcAddress (GLibrary.Load (Library.Gdk), "gdk_color_state_unref"));

		protected override void Ref (IntPtr raw)
		{
			// The Owned check lets repeated Ref calls take only one native reference: two calls on
			// an unowned wrapper call gdk_color_state_ref once and leave Owned true.
			if (!Owned) {
				gdk_color_state_ref (raw);
				Owned = true;
			}
		}

		protected override void Unref (IntPtr raw)
		{
			// Mirror of Ref: only an owned wrapper drops its reference, and clearing Owned stops a
			// second Unref or the finalizer from dropping it again.
			if (Owned) {
				gdk_color_state_unref (raw);
				Owned = false;
			}
		}

		/// <summary>
		/// Holds only the raw handle and not the wrapper, so the deferred unref can run after the
		/// ColorState itself has been collected.
		/// </summary>
		private class FinalizerInfo {
			IntPtr handle;
			public uint timeoutHandlerId = 0;

			public FinalizerInfo (IntPtr handle)
			{
				this.handle = handle;
			}

			public bool Handler ()
			{
				// Runs on the GLib main loop; returning false also tells GLib not to call the
				// handler again.
				gdk_color_state_unref (handle);
				GLib.Timeout.Remove (timeoutHandlerId);
				return false;
			}
		}

		~ColorState ()
		{
			// Non-owning wrappers, such as those returned by the static getters, hold no
			// reference, so there is nothing to release.
			if (!Owned)
				return;

			var info = new FinalizerInfo (Handle);
			// The unref is queued as a 50 ms timeout instead of being called here, so it runs on
			// the GLib main loop and not on the .NET finalizer thread.
			info.timeoutHandlerId = GLib.Timeout.Add (50, new GLib.TimeoutHandler (info.Handler));
		}

		static GLib.AbiStruct _abi_info = null;

		public static new GLib.AbiStruct abi_info {
			get {
				// Built lazily on first read; the list is empty, so the layout describes no
				// fields.
				if (_abi_info == null)
					_abi_info = new GLib.AbiStruct (new System.Collections.Generic.List<GLib.AbiField>{});

				return _abi_info;
			}
		}

	}
}
