using System;
using System.Runtime.InteropServices;
using Xunit;

// GTK is single-threaded: no two tests may touch it at once.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Gdk.Tests {

	/// <summary>
	/// The caller's part that the library leaves to GTK: native calls a test needs to set up or
	/// check what the library did.
	/// </summary>
	static class Native {
		const string Gtk = "libgtk-4.so.1";
		const string GL = "libGL.so.1";
		const string Gio = "libgio-2.0.so.0";

		[DllImport (Gtk)] static extern void gtk_init ();
		[DllImport (Gtk)] static extern IntPtr gdk_display_get_default ();
		[DllImport (Gtk)] static extern void gdk_texture_download (IntPtr texture, byte[] data, UIntPtr stride);
		[DllImport (Gtk)] static extern bool gdk_gl_context_realize (IntPtr context, out IntPtr error);
		[DllImport (Gtk)] static extern void gdk_gl_context_make_current (IntPtr context);
		[DllImport (Gtk)] public static extern IntPtr gdk_display_get_dmabuf_formats (IntPtr display);
		[DllImport (GL)] static extern void glGenTextures (int n, out uint textures);
		[DllImport (GL)] static extern void glBindTexture (uint target, uint texture);
		[DllImport (GL)] static extern void glTexImage2D (uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, byte[] pixels);
		[DllImport (GL)] static extern void glFinish ();
		[DllImport (Gtk)] static extern IntPtr gdk_content_formats_to_string (IntPtr formats);
		[DllImport (Gtk)] public static extern IntPtr gdk_content_formats_new (string[] mime_types, uint n_mime_types);
		[DllImport (Gtk)] static extern IntPtr gdk_display_get_clipboard (IntPtr display);
		[DllImport (Gtk)] static extern void gdk_clipboard_set_content (IntPtr clipboard, IntPtr provider);
		[DllImport (Gtk)] static extern IntPtr gdk_toplevel_layout_new ();
		[DllImport (Gtk)] static extern void gdk_toplevel_present (IntPtr toplevel, IntPtr layout);
		[DllImport (Gtk)] static extern void gdk_toplevel_size_set_size (IntPtr size, int width, int height);
		[DllImport (Gtk)] public static extern bool gdk_popup_present (IntPtr popup, int width, int height, IntPtr layout);
		[DllImport (Gtk)] static extern IntPtr gdk_cursor_new_from_name (string name, IntPtr fallback);
		[DllImport (Gtk)] static extern IntPtr gdk_display_get_default_seat (IntPtr display);
		[DllImport (Gtk)] static extern IntPtr gdk_seat_get_pointer (IntPtr seat);
		[DllImport (Gtk)] static extern IntPtr gdk_drag_begin (IntPtr surface, IntPtr device, IntPtr content, int actions, double dx, double dy);
		[DllImport (Gtk)] static extern IntPtr gdk_drag_get_drag_surface (IntPtr drag);
		[DllImport (Gtk)] static extern ulong gdk_x11_surface_get_xid (IntPtr surface);
		[DllImport (Gtk)] public static extern int gdk_event_get_event_type (IntPtr evnt);
		[DllImport (Gtk)] public static extern void gdk_drop_status (IntPtr drop, int actions, int preferred);
		[DllImport (Gtk)] public static extern void gdk_drop_finish (IntPtr drop, int action);
		[DllImport (Gtk)] static extern IntPtr gdk_x11_display_get_xdisplay (IntPtr display);
		[DllImport ("libX11.so.6")] static extern long XInternAtom (IntPtr display, string name, bool only_if_exists);
		[DllImport ("libX11.so.6")] static extern int XSendEvent (IntPtr display, ulong window, bool propagate, long mask, long[] evnt);
		[DllImport ("libX11.so.6")] static extern int XFlush (IntPtr display);
		[DllImport (Gio)] static extern IntPtr g_memory_output_stream_new_resizable ();
		[DllImport (Gio)] static extern IntPtr g_memory_output_stream_get_data (IntPtr stream);
		[DllImport (Gio)] static extern UIntPtr g_memory_output_stream_get_data_size (IntPtr stream);
		[DllImport (Gio)] static extern IntPtr g_memory_input_stream_new_from_bytes (IntPtr bytes);
		[DllImport (Gio)] static extern uint g_quark_from_string (string domain);
		[DllImport (Gio)] public static extern IntPtr g_error_new_literal (uint domain, int code, string message);
		[DllImport ("libc", SetLastError = true)] static extern int memfd_create (string name, uint flags);
		[DllImport ("libc", SetLastError = true)] static extern IntPtr write (int fd, byte[] buf, UIntPtr count);

		static Display display;

		/// <summary>
		/// The default display, after gtk_init() as GDK needs.
		/// </summary>
		public static Display Display {
			get {
				if (display == null) {
					gtk_init ();
					display = GLib.Object.GetObject (gdk_display_get_default ()) as Display;
				}
				return display;
			}
		}

		/// <summary>
		/// Iterates the default main context until done() holds, for at most ten seconds.
		/// </summary>
		public static void Wait (Func<bool> done)
		{
			var until = DateTime.UtcNow.AddSeconds (10);
			while (!done () && DateTime.UtcNow < until)
				GLib.MainContext.Iteration (false);
			Assert.True (done ());
		}

		/// <summary>
		/// Allocates and frees a string as long as text, so that memory a call freed too early is
		/// overwritten before the main loop runs on.
		/// </summary>
		public static void Reuse (string text)
		{
			GLib.Marshaller.Free (GLib.Marshaller.StringToPtrGStrdup (new string ('#', text.Length)));
		}

		public static GLib.OutputStream MemoryOutput ()
		{
			return GLib.Object.GetObject (g_memory_output_stream_new_resizable (), true) as GLib.OutputStream;
		}

		/// <summary>
		/// What was written to a MemoryOutput stream, as UTF-8 text.
		/// </summary>
		public static string Written (GLib.OutputStream stream)
		{
			return Marshal.PtrToStringUTF8 (g_memory_output_stream_get_data (stream.Handle), (int) g_memory_output_stream_get_data_size (stream.Handle));
		}

		public static GLib.InputStream MemoryInput (string text)
		{
			var bytes = new GLib.Bytes (System.Text.Encoding.UTF8.GetBytes (text));
			return GLib.Object.GetObject (g_memory_input_stream_new_from_bytes (bytes.Handle), true) as GLib.InputStream;
		}

		public static IntPtr Error (string message)
		{
			return g_error_new_literal (g_quark_from_string ("gdk-tests"), 1, message);
		}

		public static string ToString (ContentFormats formats)
		{
			return GLib.Marshaller.PtrToStringGFree (gdk_content_formats_to_string (formats.Handle));
		}

		/// <summary>
		/// Makes the provider the display clipboard's content, or clears it for null.
		/// </summary>
		public static void SetClipboard (ContentProvider provider)
		{
			gdk_clipboard_set_content (gdk_display_get_clipboard (Display.Handle), provider == null ? IntPtr.Zero : provider.Handle);
		}

		/// <summary>
		/// Shows a toplevel at the size given, which the compute-size handler decides, and waits
		/// until it is mapped at that size.
		/// </summary>
		public static void Present (Surface toplevel, int width, int height)
		{
			toplevel.AddSignalHandler ("compute-size", new EventHandler<ComputeSizeArgs> ((o, args) => gdk_toplevel_size_set_size (args.Size.Handle, width, height)), typeof (ComputeSizeArgs));
			gdk_toplevel_present (toplevel.Handle, gdk_toplevel_layout_new ());
			Wait (() => toplevel.Mapped && toplevel.Width == width && toplevel.Height == height);
		}

		public static Cursor Cursor (string name)
		{
			return GLib.Object.GetObject (gdk_cursor_new_from_name (name, IntPtr.Zero), true) as Cursor;
		}

		/// <summary>
		/// The pointer of the display's default seat.
		/// </summary>
		public static Device Pointer {
			get {
				return GLib.Object.GetObject (gdk_seat_get_pointer (gdk_display_get_default_seat (Display.Handle))) as Device;
			}
		}

		/// <summary>
		/// Begins a copy drag of the provider's content from the surface with the seat's pointer,
		/// and gives the drag's surface.
		/// </summary>
		public static IntPtr DragSurface (Surface surface, ContentProvider content)
		{
			IntPtr drag = gdk_drag_begin (surface.Handle, Pointer.Handle, content.Handle, 1, 0, 0);
			Assert.NotEqual (IntPtr.Zero, drag);
			return gdk_drag_get_drag_surface (drag);
		}

		/// <summary>
		/// The X window of a surface, for xdotool.
		/// </summary>
		public static ulong XId (Surface surface)
		{
			return gdk_x11_surface_get_xid (surface.Handle);
		}

		/// <summary>
		/// Sends the surface what a window manager sends when the user closes a window: a
		/// WM_PROTOCOLS client message naming WM_DELETE_WINDOW.
		/// </summary>
		public static void SendDelete (Surface surface)
		{
			IntPtr x = gdk_x11_display_get_xdisplay (Display.Handle);
			var message = new long [24]; // an XClientMessageEvent in an XEvent
			message [0] = 33; // ClientMessage
			message [4] = (long) XId (surface);
			message [5] = XInternAtom (x, "WM_PROTOCOLS", false);
			message [6] = 32; // format
			message [7] = XInternAtom (x, "WM_DELETE_WINDOW", false);
			XSendEvent (x, XId (surface), false, 0, message);
			XFlush (x);
		}

		/// <summary>
		/// Real X input: runs xdotool on the Xvfb display; it closes its connection, and so syncs
		/// with the server, before it exits.
		/// </summary>
		public static void XDoTool (string arguments)
		{
			using var process = System.Diagnostics.Process.Start ("xdotool", arguments);
			process.WaitForExit ();
			Assert.Equal (0, process.ExitCode);
		}

		/// <summary>
		/// The texture's pixels in GDK's download format (B8g8r8a8Premultiplied on little endian).
		/// </summary>
		public static byte[] Download (Texture texture, int width, int height)
		{
			var data = new byte [width * height * 4];
			gdk_texture_download (texture.Handle, data, (UIntPtr) (width * 4));
			return data;
		}

		/// <summary>
		/// A realized GL context of a new toplevel, made current.
		/// </summary>
		public static GLContext GLContext ()
		{
			var context = new Surface (Display).CreateGlContext ();
			if (!gdk_gl_context_realize (context.Handle, out IntPtr error))
				throw new GLib.GException (error);
			gdk_gl_context_make_current (context.Handle);
			return context;
		}

		/// <summary>
		/// A GL texture in the current context holding RGBA bytes.
		/// </summary>
		public static uint GLTexture (byte[] rgba, int width, int height)
		{
			glGenTextures (1, out uint id);
			glBindTexture (0x0DE1, id);
			glTexImage2D (0x0DE1, 0, 0x1908, width, height, 0, 0x1908, 0x1401, rgba);
			glFinish ();
			return id;
		}

		/// <summary>
		/// A memfd holding the bytes, as a dmabuf stand-in that GDK can map.
		/// </summary>
		public static int MemFd (byte[] data)
		{
			int fd = memfd_create ("pixels", 0);
			Assert.True (fd >= 0 && (long) write (fd, data, (UIntPtr) data.Length) == data.Length);
			return fd;
		}
	}
}
