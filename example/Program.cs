// The library's main jobs in one run: a texture, serialized content and a drawn surface.
// GTK's own calls (initialisation, the default display, showing a toplevel) are the caller's part.
using System;
using System.Runtime.InteropServices;
using Gdk;

static class Example {
	[DllImport ("libgtk-4.so.1")] static extern void gtk_init ();
	[DllImport ("libgtk-4.so.1")] static extern IntPtr gdk_display_get_default ();
	[DllImport ("libgtk-4.so.1")] static extern int gdk_texture_get_width (IntPtr texture);
	[DllImport ("libgtk-4.so.1")] static extern int gdk_texture_get_height (IntPtr texture);
	[DllImport ("libgtk-4.so.1")] static extern IntPtr gdk_toplevel_layout_new ();
	[DllImport ("libgtk-4.so.1")] static extern void gdk_toplevel_present (IntPtr toplevel, IntPtr layout);
	[DllImport ("libgtk-4.so.1")] static extern void gdk_toplevel_size_set_size (IntPtr size, int width, int height);
	[DllImport ("libgio-2.0.so.0")] static extern IntPtr g_memory_output_stream_new_resizable ();
	[DllImport ("libgio-2.0.so.0")] static extern UIntPtr g_memory_output_stream_get_data_size (IntPtr stream);

	/// <summary>
	/// Pumps the default main context, blocking in each iteration until an event arrives, until
	/// done() holds; there is no time limit, so a condition that never comes true keeps this
	/// looping.
	/// </summary>
	static void Iterate (Func<bool> done)
	{
		while (!done ())
			GLib.MainContext.Iteration (true);
	}

	static void Main ()
	{
		gtk_init ();
		// The default display belongs to GDK, so it is wrapped without taking ownership.
		var display = (Display) GLib.Object.GetObject (gdk_display_get_default ());

		// A 3x2 texture of opaque red pixels in sRGB.
		var pixels = new byte [3 * 2 * 4];
		// Each step covers one 4-byte RGBA pixel, 6 pixels in all; only red and alpha are set,
		// leaving green and blue at zero.
		for (int i = 0; i < pixels.Length; i += 4) {
			pixels [i] = 0xff;
			pixels [i + 3] = 0xff;
		}
		// Stride 12 is one row of 3 pixels at 4 bytes each with no padding, so the 24 bytes make
		// exactly 2 rows.
		var builder = new MemoryTextureBuilder {
			Bytes = new GLib.Bytes (pixels), Format = MemoryFormat.R8g8b8a8, Width = 3, Height = 2, Stride = 12,
			ColorState = ColorState.Srgb,
		};
		var texture = builder.Build ();
		Console.WriteLine ($"texture: {gdk_texture_get_width (texture.Handle)}x{gdk_texture_get_height (texture.Handle)}");

		// A string serialized as UTF-8 text.
		var stream = (GLib.OutputStream) GLib.Object.GetObject (g_memory_output_stream_new_resizable (), true);
		GLib.IAsyncResult result = null;
		// The callback only stores the result; Iterate below runs the main loop until it arrives,
		// and SerializeFinish needs that result.
		Content.SerializeAsync (stream, "text/plain;charset=utf-8", new GLib.Value ("Hello, GDK"), 0, null, (o, res) => result = res);
		Iterate (() => result != null);
		Content.SerializeFinish (result);
		Console.WriteLine ($"serialized: {(ulong) g_memory_output_stream_get_data_size (stream.Handle)} bytes");

		// A toplevel shown at 320x200, painted through its Cairo context in the render of its first exposure.
		var surface = new Surface (display);
		string size = null, drawn = null;
		surface.Layout += (o, args) => size = $"{args.Width}x{args.Height}";
		// The toplevel asks for its size through compute-size, and this handler answers 320x200
		// each time.
		surface.AddSignalHandler ("compute-size", new EventHandler<ComputeSizeArgs> ((o, args) => gdk_toplevel_size_set_size (args.Size.Handle, 320, 200)), typeof (ComputeSizeArgs));
#pragma warning disable CS0612
		// CreateCairoContext and the frame calls are obsolete, hence the warning suppression.
		var context = surface.CreateCairoContext ();
		surface.Render += (o, args) => {
			// An empty region draws nothing and leaves drawn null, so the wait below continues.
			if (args.Region.IsEmpty)
				return;
			// Cairo drawing is only valid between BeginFrame and EndFrame.
			context.BeginFrame (args.Region);
			using (var cr = context.CairoCreate ()) {
				cr.SetSourceRGB (0.2, 0.4, 0.8);
				cr.Paint ();
			}
			context.EndFrame ();
			drawn = $"{args.Region.Extents.Width}x{args.Region.Extents.Height}";
		};
#pragma warning restore CS0612
		gdk_toplevel_present (surface.Handle, gdk_toplevel_layout_new ());
		// Returns only once both the layout and a drawn frame have been seen.
		Iterate (() => size != null && drawn != null);
		Console.WriteLine ($"surface: {size}, frame drawn over {drawn}");
		surface.Destroy ();
	}
}
