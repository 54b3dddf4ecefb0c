/*
 * Builds GDK textures from memory, GL and dmabuf sources, then downloads them and compares the
 * bytes one by one. The builder tests also check that properties read back what was set and that
 * an update build replaces only its region of the earlier texture. They check as well that destroy
 * notifies run when GL and dmabuf textures are released or disposed.
 */
using System;
using Xunit;

namespace Gdk.Tests {

	public class TextureTests {

		// Four B8g8r8a8Premultiplied pixels: what GDK's download gives back.
		static readonly byte[] Bgra = {
			0x10, 0x20, 0x30, 0xff,  0x00, 0x00, 0xff, 0xff,
			0x40, 0x40, 0x40, 0x80,  0x01, 0x02, 0x03, 0x04,
		};

		[Fact]
		public void MemoryTextureHoldsTheBytesItWasMadeFrom ()
		{
			// A stride of 8 is 2 pixels × 4 bytes, so the rows carry no padding.
			var texture = new MemoryTexture (2, 2, MemoryFormat.B8g8r8a8Premultiplied, new GLib.Bytes (Bgra), 8);

			Assert.Equal (Bgra, Native.Download (texture, 2, 2));
		}

		[Fact]
		public void MemoryTextureConvertsItsFormat ()
		{
			// B8g8r8 with a padded stride of 8: two pixels and two bytes of padding a row.
			byte[] bgr = { 1, 2, 3, 4, 5, 6, 0xee, 0xee,  7, 8, 9, 10, 11, 12, 0xee, 0xee };
			var texture = new MemoryTexture (2, 2, MemoryFormat.B8g8r8, new GLib.Bytes (bgr), 8);

			// Each 3-byte pixel gains an alpha of 255 and the 0xee padding is dropped. For
			// example, row one 1,2,3,4,5,6 becomes 1,2,3,255,4,5,6,255.
			Assert.Equal (new byte[] { 1, 2, 3, 255, 4, 5, 6, 255, 7, 8, 9, 255, 10, 11, 12, 255 }, Native.Download (texture, 2, 2));
		}

		[Fact]
		public void MemoryTextureBuilderBuildsAndUpdates ()
		{
			var builder = new MemoryTextureBuilder ();
			// A fresh builder has no update region.
			Assert.Null (builder.UpdateRegion);
			builder.Bytes = new GLib.Bytes (Bgra);
			builder.Format = MemoryFormat.B8g8r8a8Premultiplied;
			builder.Width = 2;
			builder.Height = 2;
			builder.Stride = 8;
			builder.ColorState = ColorState.Srgb;
			Assert.Equal ((MemoryFormat.B8g8r8a8Premultiplied, 2, 2, 8UL), (builder.Format, builder.Width, builder.Height, builder.Stride));
			Assert.True (builder.ColorState.Equal (ColorState.Srgb));
			var first = builder.Build ();
			Assert.IsType<MemoryTexture> (first);
			Assert.Equal (Bgra, Native.Download (first, 2, 2));

			// The second build changes only the top-left pixel of the first texture.
			var changed = (byte[]) Bgra.Clone ();
			// Only byte 0 changes, the blue of the first pixel. The 1×1 update region covers just
			// that pixel, so the download equals changed.
			changed [0] = 0x99;
			builder.Bytes = new GLib.Bytes (changed);
			builder.UpdateTexture = first;
			builder.UpdateRegion = new Cairo.Region (new Cairo.RectangleInt { X = 0, Y = 0, Width = 1, Height = 1 });
			Assert.Equal (first.Handle, builder.UpdateTexture.Handle);
			Assert.Equal (1, builder.UpdateRegion.NumRectangles);
			Assert.Equal (changed, Native.Download (builder.Build (), 2, 2));

			// Stride and offset are set per plane, using index 0 for this single-plane format.
			builder.SetStrideForPlane (0, 16);
			builder.SetOffset (0, 4);
			Assert.Equal ((16UL, 4UL), (builder.GetStrideForPlane (0), builder.GetOffset (0)));
		}

		[Fact]
		public void GLTexturesHoldTheirPixelsAndReleaseThem ()
		{
			var context = Native.GLContext ();
			byte[] rgba = { 0x30, 0x20, 0x10, 0xff,  0xff, 0, 0, 0xff,  0x40, 0x40, 0x40, 0xff,  3, 2, 1, 0xff };
			// The GL texture is filled from R8g8b8a8 bytes, so the download shows each pixel with
			// its first and third bytes swapped.
			byte[] bgra = { 0x10, 0x20, 0x30, 0xff,  0, 0, 0xff, 0xff,  0x40, 0x40, 0x40, 0xff,  1, 2, 3, 0xff };
			int destroyed = 0;
			// Each notify adds its data pointer as an int. The total shows which textures were
			// released: 1 for the first, 10 for the built one and 11 for both.
			GLib.DestroyNotify destroy = data => destroyed += (int) data;

#pragma warning disable CS0612
			var texture = new GLTexture (context, Native.GLTexture (rgba, 2, 2), 2, 2, destroy, (IntPtr) 1);
#pragma warning restore CS0612
			Assert.Equal (bgra, Native.Download (texture, 2, 2));
			texture.Release ();
			// Release runs the notify at once with data 1, yet the texture can still be downloaded
			// afterwards.
			Assert.Equal (1, destroyed);
			Assert.Equal (bgra, Native.Download (texture, 2, 2));

			var builder = new GLTextureBuilder {
				Context = context, Id = Native.GLTexture (rgba, 2, 2), Width = 2, Height = 2,
				Format = MemoryFormat.R8g8b8a8, HasMipmap = false, ColorState = ColorState.Srgb,
			};
			Assert.Null (builder.UpdateRegion);
			Assert.Equal ((MemoryFormat.R8g8b8a8, false), (builder.Format, builder.HasMipmap));
			var built = builder.Build (destroy, (IntPtr) 10);
			Assert.IsType<GLTexture> (built);
			Assert.Equal (bgra, Native.Download (built, 2, 2));
			built.Dispose ();
			// Disposing the built texture runs its notify with data 10, which brings the total to
			// 11.
			Assert.Equal (11, destroyed);
			// Keeps the delegate from being collected until both notifies have run from native
			// code.
			GC.KeepAlive (destroy);
		}

		[Fact]
		public void DmabufTextureShowsTheBufferItWasBuiltFrom ()
		{
			var builder = new DmabufTextureBuilder {
				Display = Native.Display, Width = 2, Height = 2, Fourcc = 0x34325241 /* AR24 */,
				Modifier = 0, NPlanes = 1, Premultiplied = true,
			};
			Assert.Null (builder.UpdateRegion);
			// Plane 0 is a memory fd holding the Bgra bytes, with stride 8 and offset 0 for two
			// 4-byte pixels a row.
			builder.SetFd (0, Native.MemFd (Bgra));
			builder.SetStride (0, 8);
			builder.SetOffset (0, 0);
			Assert.Equal ((8U, 0U), (builder.GetStride (0), builder.GetOffset (0)));
			bool destroyed = false;
			GLib.DestroyNotify destroy = data => destroyed = true;

			var texture = builder.Build (destroy, (IntPtr) 1);
			Assert.IsType<DmabufTexture> (texture);
			Assert.Equal (Bgra, Native.Download (texture, 2, 2));
			texture.Dispose ();
			// Disposing the texture runs the notify given to Build.
			Assert.True (destroyed);

			builder.Fourcc = 0x58585858; // 'XXXX' names no format
			// An unknown fourcc makes Build throw GLib.GException.
			Assert.Throws<GLib.GException> (() => builder.Build (null, IntPtr.Zero));
			GC.KeepAlive (destroy);
		}

		[Fact]
		public void DmabufFormatsOfTheDisplay ()
		{
			var formats = new DmabufFormats (Native.gdk_display_get_dmabuf_formats (Native.Display.Handle));
			// The display must offer at least one dmabuf format for index 0 to exist.
			Assert.True (formats.NFormats > 0);
			formats.GetFormat (0, out uint fourcc, out ulong modifier);
			// A format read out of the list must be found by Contains with the same fourcc and
			// modifier.
			Assert.True (formats.Contains (fourcc, modifier));
			Assert.False (formats.Contains (0x58585858, 0));
			Assert.True (formats.Equal (formats));
		}
	}
}
