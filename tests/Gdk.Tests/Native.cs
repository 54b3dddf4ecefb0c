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
