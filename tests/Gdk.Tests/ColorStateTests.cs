/*
 * Checks GDK colour states through the bindings. Named states compare equal only with themselves.
 * CICP parameters can be read out of a state and built back into an equivalent one. Each wrapped
 * type reports its registered native type name. The tests share no state and each asserts on
 * values that come straight back from the native calls.
 */
using Xunit;

namespace Gdk.Tests {

	public class ColorStateTests {

		[Fact]
		public void NamedColorStatesCompare ()
		{
			// The order of this array matters, because the Equivalent guard below treats indexes 4
			// and 5 as the last two entries.
			ColorState[] all = { ColorState.Srgb, ColorState.SrgbLinear, ColorState.Rec2100Pq, ColorState.Rec2100Linear, ColorState.Oklab, ColorState.Oklch };
			for (int i = 0; i < all.Length; i++)
				for (int j = 0; j < all.Length; j++) {
					// Equal is checked on every ordered pair, so the 6×6 loop makes 36 checks, and
					// only the 6 on the diagonal expect true.
					Assert.Equal (i == j, all [i].Equal (all [j]));
					// GTK 4.24 crashes in Equivalent called on Oklab or Oklch with another state.
					if (i < 4 || i == j)
						Assert.Equal (i == j, all [i].Equivalent (all [j]));
				}
		}

		[Fact]
		public void CicpParamsOfAColorState ()
		{
			var srgb = ColorState.Srgb.CreateCicpParams ();
			// The four CICP fields are compared as one tuple, so a mismatch in any field fails the
			// single assert.
			Assert.Equal ((1U, 13U, 0U, CicpRange.Full), (srgb.ColorPrimaries, srgb.TransferFunction, srgb.MatrixCoefficients, srgb.Range));
			var pq = ColorState.Rec2100Pq.CreateCicpParams ();
			Assert.Equal ((9U, 16U, 0U, CicpRange.Full), (pq.ColorPrimaries, pq.TransferFunction, pq.MatrixCoefficients, pq.Range));
		}

		[Fact]
		public void CicpParamsBuildTheirColorState ()
		{
			var cicp = new CicpParams { ColorPrimaries = 9, TransferFunction = 16, MatrixCoefficients = 0, Range = CicpRange.Full };
			Assert.True (cicp.BuildColorState ().Equivalent (ColorState.Rec2100Pq));
			// Changing only TransferFunction from 16 to 8 turns the same parameters into the
			// linear Rec2100 state, so each build reads the fields as they are at that moment.
			cicp.TransferFunction = 8;
			Assert.True (cicp.BuildColorState ().Equivalent (ColorState.Rec2100Linear));

			cicp.ColorPrimaries = 2; // unspecified primaries describe no colour state
			// Parameters that describe no state make BuildColorState throw GLib.GException.
			Assert.Throws<GLib.GException> (() => cicp.BuildColorState ());
		}

		[Fact]
		public void TypesNameTheirNativeTypes ()
		{
			// GType.ToString yields the registered native type name, which ties each managed
			// wrapper to its GDK type.
			Assert.Equal ("GdkMemoryFormat", MemoryFormatGType.GType.ToString ());
			Assert.Equal ("GdkScrollUnit", ScrollUnitGType.GType.ToString ());
			Assert.Equal ("GdkScrollRelativeDirection", ScrollRelativeDirectionGType.GType.ToString ());
			Assert.Equal ("GdkKeyMatch", KeyMatchGType.GType.ToString ());
			Assert.Equal ("GdkCicpRange", CicpRangeGType.GType.ToString ());
			Assert.Equal ("GdkDmabufError", DmabufErrorGType.GType.ToString ());
			Assert.Equal ("GdkGLAPI", GLAPIGType.GType.ToString ());
			Assert.Equal ("GdkGLError", GLErrorGType.GType.ToString ());
			Assert.Equal ("GdkSnapshot", Snapshot.GType.ToString ());
			Assert.Equal ("GdkTexture", Texture.GType.ToString ());
			Assert.Equal ("GdkMemoryTexture", MemoryTexture.GType.ToString ());
			Assert.Equal ("GdkGLTexture", GLTexture.GType.ToString ());
			Assert.Equal ("GdkDmabufTexture", DmabufTexture.GType.ToString ());
			Assert.Equal ("GdkMemoryTextureBuilder", MemoryTextureBuilder.GType.ToString ());
			Assert.Equal ("GdkGLTextureBuilder", GLTextureBuilder.GType.ToString ());
			Assert.Equal ("GdkDmabufTextureBuilder", DmabufTextureBuilder.GType.ToString ());
			Assert.Equal ("GdkColorState", ColorState.GType.ToString ());
			Assert.Equal ("GdkCicpParams", CicpParams.GType.ToString ());
			Assert.Equal ("GdkDmabufFormats", DmabufFormats.GType.ToString ());
		}
	}
}
