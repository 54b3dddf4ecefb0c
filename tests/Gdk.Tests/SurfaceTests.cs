/*
 * Exercises GDK surfaces through the managed bindings on a real display. It covers popup layouts,
 * toplevel and popup properties, signals that reach both handlers and managed overrides, a Cairo
 * draw context and drag surfaces. Region makes a one-rectangle Cairo region. X11Toplevel lets a
 * managed class derive from the X11 toplevel type, and OwnSurface logs each virtual call so
 * overrides can be compared with handlers. Each test creates its own surfaces and destroys them,
 * and the drag test ends its drag so later tests get the pointer back.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Gdk.Tests {

	public class SurfaceTests {

		static Cairo.Region Region (int x, int y, int width, int height)
		{
			return new Cairo.Region (new Cairo.RectangleInt { X = x, Y = y, Width = width, Height = height });
		}

		[Fact]
		public void PopupLayoutKeepsWhatWasSet ()
		{
			var rect = new Rectangle { X = 1, Y = 2, Width = 30, Height = 40 };
			var layout = new PopupLayout (rect, Gravity.South, Gravity.NorthWest);
			Assert.Equal ((rect, Gravity.South, Gravity.NorthWest), (layout.AnchorRect, layout.RectAnchor, layout.SurfaceAnchor));
			layout.AnchorHints = AnchorHints.Flip | AnchorHints.ResizeX;
			// Flip combines FlipX and FlipY, so setting Flip with ResizeX reads back as three
			// separate flags.
			Assert.Equal (AnchorHints.FlipX | AnchorHints.FlipY | AnchorHints.ResizeX, layout.AnchorHints);
			layout.SetOffset (3, -4);
			layout.GetOffset (out int dx, out int dy);
			Assert.Equal ((3, -4), (dx, dy));
			layout.SetShadowWidth (1, 2, 3, 4);
			layout.GetShadowWidth (out int left, out int right, out int top, out int bottom);
			Assert.Equal ((1, 2, 3, 4), (left, right, top, bottom));

			// The copy compares equal by value, and changing its offset makes it differ, so it
			// does not share the original's fields.
			var copy = layout.Copy ();
			Assert.True (copy.Equal (layout));
			copy.SetOffset (0, 0);
			Assert.False (copy.Equal (layout));
		}

		[Fact]
		public void SurfacesAnswerForThemselves ()
		{
			var toplevel = new Surface (Native.Display);
			Assert.Equal (Native.Display.Handle, toplevel.Display.Handle);
			Assert.NotNull (toplevel.FrameClock);
			Assert.False (toplevel.Mapped);
			Native.Present (toplevel, 200, 100);
			// Expects an unscaled display: fractional scale 1.0 and integer factor 1.
			Assert.Equal ((1.0, 1), (toplevel.Scale, toplevel.ScaleFactor));
			int layouts = 0;
			toplevel.Layout += (o, args) => layouts++;
			// Layout fires later rather than inside RequestLayout, so the count is awaited instead
			// of asserted at once.
			toplevel.RequestLayout ();
			Native.Wait (() => layouts > 0);

			var crosshair = Native.Cursor ("crosshair");
			toplevel.Cursor = crosshair;
			Assert.Equal (crosshair.Handle, toplevel.Cursor.Handle);
			var pointer = Native.Pointer;
			var wait = Native.Cursor ("wait");
			// The cursor set for the pointer device is read back through GetDeviceCursor for the
			// same device.
			toplevel.SetDeviceCursor (pointer, wait);
			Assert.Equal (wait.Handle, toplevel.GetDeviceCursor (pointer).Handle);
			// The position is relative to the surface, wherever the surface is.
			Native.XDoTool ("mousemove 10 10");
			toplevel.GetDevicePosition (pointer, out double x1, out double y1, out ModifierType mask);
			Native.XDoTool ("mousemove 30 25");
			toplevel.GetDevicePosition (pointer, out double x2, out double y2, out mask);
			// Only the difference of two readings is checked. Moving from 10,10 to 30,25 gives
			// 20,15 with no buttons or keys held.
			Assert.Equal ((20.0, 15.0, ModifierType.NoModifierMask), (x2 - x1, y2 - y1, mask));

			var popup = new Surface (toplevel, false);
			var layout = new PopupLayout (new Rectangle { X = 10, Y = 20, Width = 1, Height = 1 }, Gravity.NorthWest, Gravity.NorthWest);
			// The 1×1 anchor at 10,20 with north-west anchors puts the popup's origin there in its
			// parent, and the translation below relies on that.
			Assert.True (Native.gdk_popup_present (popup.Handle, 50, 40, layout.Handle));
			Native.Wait (() => popup.Mapped);
			double px = 5, py = 6;
			// Translating 5,6 from the popup to the toplevel adds the popup's origin of 10,20,
			// which gives 15,26.
			Assert.True (popup.TranslateCoordinates (toplevel, ref px, ref py));
			Assert.Equal ((15.0, 26.0), (px, py));

			toplevel.InputRegion = Region (0, 0, 100, 100);
#pragma warning disable CS0612
			// CS0612 is the obsolete-member warning; OpaqueRegion and the Cairo and Vulkan
			// creators here raise it.
			toplevel.OpaqueRegion = Region (0, 0, 200, 100);
			// An 8×4 similar Cairo surface with colour and alpha content must come back with
			// status Success.
			var similar = toplevel.CreateSimilarSurface (Cairo.Content.ColorAlpha, 8, 4);
			Assert.Equal ((Cairo.Status.Success, Cairo.Content.ColorAlpha), (similar.Status, similar.Content));
			try {
				Assert.NotNull (toplevel.CreateVulkanContext ());
			} catch (GLib.GException) {
				// No Vulkan here: the native answer is an error.
			}
#pragma warning restore CS0612
			toplevel.Beep ();
			popup.Hide ();
			Assert.False (popup.Mapped);
			popup.Destroy ();
			// IsDestroyed is read after Destroy but before Dispose, while the wrapper is still
			// alive.
			Assert.True (popup.IsDestroyed);
			popup.Dispose ();
			toplevel.Destroy ();
			Assert.True (toplevel.IsDestroyed);
			// GDK drops its own reference once the window is gone; the wrapper's must still be there.
			var until = DateTime.UtcNow.AddMilliseconds (300);
			// The condition turns true only after 300 ms, so disposal comes at least that long
			// after Destroy.
			Native.Wait (() => DateTime.UtcNow > until);
			toplevel.Dispose ();
		}

		/// <summary>
		/// The toplevel type that GDK's X11 backend makes for a display, so that a managed subclass
		/// of it is a real surface.
		/// </summary>
		class X11Toplevel : Surface {
			/// <summary>
			/// Wraps an existing native instance by pointer.
			/// </summary>
			public X11Toplevel (IntPtr raw) : base (raw) {}
			/// <summary>
			/// Protected, so only subclasses create new instances through this constructor.
			/// </summary>
			protected X11Toplevel (Display display) : base (display) {}
			/// <summary>
			/// new hides the base GType and gives the X11 toplevel type, looked up by its
			/// registered name.
			/// </summary>
			public static new GLib.GType GType => GLib.GType.FromName ("GdkX11Toplevel");
		}

		/// <summary>
		/// Each override adds one entry to Seen and then calls the base. The test checks that
		/// handlers still see the signals.
		/// </summary>
		class OwnSurface : X11Toplevel {
			public List<string> Seen = new List<string> ();

			public OwnSurface (Display display) : base (display) {}

			protected override void OnLayout (int width, int height)
			{
				Seen.Add ($"layout {width}x{height}");
				base.OnLayout (width, height);
			}

			/// <summary>
			/// Here the region arrives as a raw pointer, unlike the Render handler's args.Region.
			/// </summary>
			protected override bool OnRender (IntPtr region)
			{
				Seen.Add ("render");
				return base.OnRender (region);
			}

			protected override bool OnEvent (IntPtr evnt)
			{
				Seen.Add ("event");
				return base.OnEvent (evnt);
			}

			protected override void OnEnterMonitor (Monitor monitor)
			{
				Seen.Add ("enter " + monitor.GetType ().Name);
				base.OnEnterMonitor (monitor);
			}

			protected override void OnLeaveMonitor (Monitor monitor)
			{
				Seen.Add ("leave " + monitor.GetType ().Name);
				base.OnLeaveMonitor (monitor);
			}
		}

		[Fact]
		public void SurfaceSignalsReachHandlersAndOverrides ()
		{
			// The same steps run on a plain Surface and on OwnSurface, so handlers are checked
			// both with and without overrides.
			foreach (var surface in new [] { new Surface (Native.Display), new OwnSurface (Native.Display) }) {
				var seen = new List<string> ();
				surface.Layout += (o, args) => seen.Add ($"layout {args.Width}x{args.Height}");
				surface.EnterMonitor += (o, args) => seen.Add ("enter " + args.Monitor.GetType ().Name);
				surface.LeaveMonitor += (o, args) => seen.Add ("leave " + args.Monitor.GetType ().Name);
				// Records the region's extents; after QueueRender on a 120×80 surface they cover
				// the full 120×80.
				surface.Render += (o, args) => seen.Add ($"render {args.Region.Extents.Width}x{args.Region.Extents.Height}");
				surface.Event += (o, args) => seen.Add (args.Event == IntPtr.Zero ? "no event" : "event");

				Native.Present (surface, 120, 80);
				Native.Wait (() => seen.Contains ("enter Monitor"));
				Assert.Contains ("layout 120x80", seen);
				surface.QueueRender ();
				Native.Wait (() => seen.Contains ("render 120x80"));
				Native.XDoTool ("mousemove 5 5");
				Native.XDoTool ("mousemove 50 40");
				// Any event that reaches the surface after the pointer moves satisfies this wait.
				Native.Wait (() => seen.Contains ("event"));

				// Moving the window to 5000,5000 is expected to take it off every monitor, which
				// fires LeaveMonitor.
				Native.XDoTool ($"windowmove {Native.XId (surface)} 5000 5000");
				Native.Wait (() => seen.Contains ("leave Monitor"));

				if (surface is OwnSurface own) {
					Assert.Contains ("layout 120x80", own.Seen);
					Assert.Contains ("enter Monitor", own.Seen);
					Assert.Contains ("render", own.Seen);
					Assert.Contains ("event", own.Seen);
					Assert.Contains ("leave Monitor", own.Seen);
				}
				surface.Destroy ();
			}
		}

		[Fact]
		public void CairoContextDrawsAFrame ()
		{
			var surface = new Surface (Native.Display);
			Native.Present (surface, 64, 32);
#pragma warning disable CS0612
			var context = surface.CreateCairoContext ();
			// The context points back to its surface and to that surface's display.
			Assert.Equal ((surface.Handle, Native.Display.Handle), (context.Surface.Handle, context.Display.Handle));
			Assert.False (context.IsInFrame);
			Assert.Null (context.FrameRegion);
			// BeginFrame takes the region to redraw, here the whole 64×32 surface.
			context.BeginFrame (Region (0, 0, 64, 32));
			Assert.True (context.IsInFrame);
			Assert.Null (context.FrameRegion); // GTK 4.24 no longer reports it, in a frame or not

			using (var cr = context.CairoCreate ()) {
				cr.SetSourceRGB (0, 0, 1);
				cr.Paint ();
				// One pixel of what was painted, copied into an image to read it.
				using var pixel = new Cairo.ImageSurface (Cairo.Format.Argb32, 1, 1);
				using (var copy = new Cairo.Context (pixel)) {
					// Offsetting the source by -10,-10 copies the pixel at 10,10 of the painted
					// target into the 1×1 image.
					copy.SetSourceSurface (cr.GetTarget (), -10, -10);
					copy.Paint ();
				}
				// Flush makes sure all drawing is in the image's memory before Data is read.
				pixel.Flush ();
				// Argb32 is stored native-endian, so on a little-endian machine opaque blue reads
				// as bytes ff 00 00 ff.
				Assert.Equal (new byte[] { 0xff, 0, 0, 0xff }, pixel.Data);
			}
			context.EndFrame ();
#pragma warning restore CS0612
			Assert.False (context.IsInFrame);
			surface.Destroy ();
		}

		[Fact]
		public void DragSurfaceTakesTheSizeItsHandlerSets ()
		{
			var surface = new Surface (Native.Display);
			Native.Present (surface, 100, 100);
			var content = new ContentProvider ("text/plain", new GLib.Bytes (new byte[] { 0x41 }));
			// DragSurfaceAdapter wraps the native drag surface object returned for the drag.
			var drag = DragSurfaceAdapter.GetObject (Native.DragSurface (surface, content), false);
			var asked = new List<string> ();
			drag.ComputeDragSurfaceSize += (o, args) => {
				asked.Add ("compute-size");
				// The handler decides the size: 33×22 here, not the 10×10 passed to Present.
				args.Size.SetSize (33, 22);
			};

			Assert.True (drag.Present (10, 10));
			// The same native object is also a Surface, and its Width and Height show the size the
			// handler set.
			var dragSurface = GLib.Object.GetObject (drag.Handle) as Surface;
			Native.Wait (() => dragSurface.Width == 33 && dragSurface.Height == 22);
			Assert.Contains ("compute-size", asked);

			// A click drops the drag on no target, which ends it and releases its pointer grab for the
			// tests after this one.
			Native.XDoTool ("click 1");
			// Waiting for the unmap shows the drag has ended before the source surface is
			// destroyed.
			Native.Wait (() => !dragSurface.Mapped);
			surface.Destroy ();
		}
	}
}
