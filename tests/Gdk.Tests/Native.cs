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

		[DllImport (Gtk)]
		static extern void gdk_texture_download (IntPtr texture, byte[] data, UIntPtr stride);

		/// <summary>
		/// The texture's pixels in GDK's download format (B8g8r8a8Premultiplied on little endian).
		/// </summary>
		public static byte[] Download (Texture texture, int width, int height)
		{
			var data = new byte [width * height * 4];
			gdk_texture_download (texture.Handle, data, (UIntPtr) (width * 4));
			return data;
		}
	}
}
