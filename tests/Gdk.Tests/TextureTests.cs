using Xunit;

namespace Gdk.Tests {

	public class TextureTests {

		[Fact]
		public void MemoryTextureHoldsTheBytesItWasMadeFrom ()
		{
			byte[] pixels = {
				0x10, 0x20, 0x30, 0xff,  0x00, 0x00, 0xff, 0xff,
				0x40, 0x40, 0x40, 0x80,  0x01, 0x02, 0x03, 0x04,
			};
			var texture = new MemoryTexture (2, 2, MemoryFormat.B8g8r8a8Premultiplied, new GLib.Bytes (pixels), 8);

			Assert.Equal (pixels, Native.Download (texture, 2, 2));
		}
	}
}
