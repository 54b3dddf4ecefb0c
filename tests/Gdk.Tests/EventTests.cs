/*
 * Reads real X input delivered to a GDK surface through the managed event classes. Each test
 * instance presents a toplevel, parks the pointer outside it, and records every event from the
 * surface's Event signal as a pair: the native type number and a wrapper chosen by that number.
 * Tests drive xdotool, wait for the wanted type to appear in the shared list and assert on the
 * typed wrapper. Tests that clear the list do so just before the input they observe, so earlier
 * events cannot satisfy their waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Gdk.Tests {

	/// <summary>
	/// Real X input made by xdotool on a presented toplevel, read through the event classes.
	/// </summary>
	public class EventTests : IDisposable {

		// GdkEventType values of the events these tests make.
		const int Delete = 0, Motion = 1, ButtonPress = 2, ButtonRelease = 3, KeyPress = 4, KeyRelease = 5, Enter = 6, Leave = 7, Focus = 8, DragEnter = 11, DragLeave = 12, DragMotion = 13, DropStart = 14, Scroll = 15, GrabBroken = 16;

		/// <summary>
		/// There is one surface per test instance, and Dispose destroys it.
		/// </summary>
		readonly Surface surface = new Surface (Native.Display);
		/// <summary>
		/// Filled by the Event handler in arrival order; Await and the tests search it by type.
		/// </summary>
		readonly List<(int Type, Event Event)> events = new List<(int, Event)> ();

		public EventTests ()
		{
			// Every event is recorded whatever its type, so a test can wait on any of them.
			surface.Event += (o, args) => {
				int type = Native.gdk_event_get_event_type (args.Event);
				events.Add ((type, Wrap (type, args.Event)));
			};
			// The surface is 200×150, so moving to 300,300 relative to it puts the pointer
			// outside. A later move inside then yields a fresh Enter.
			Native.Present (surface, 200, 150);
			Native.XDoTool ($"mousemove --window {Native.XId (surface)} 300 300");
		}

		public void Dispose ()
		{
			surface.Destroy ();
		}

		/// <summary>
		/// Picks the managed class by native event type. Types without a case here, GrabBroken
		/// among them, get the base Event.
		/// </summary>
		static Event Wrap (int type, IntPtr evnt)
		{
			switch (type) {
			case Delete: return new DeleteEvent (evnt);
			case Motion: return new MotionEvent (evnt);
			case ButtonPress: case ButtonRelease: return new ButtonEvent (evnt);
			case KeyPress: case KeyRelease: return new KeyEvent (evnt);
			case Enter: case Leave: return new CrossingEvent (evnt);
			case Focus: return new FocusEvent (evnt);
			case Scroll: return new ScrollEvent (evnt);
			case DragEnter: case DragLeave: case DragMotion: case DropStart: return new DNDEvent (evnt);
			default: return new Event (evnt);
			}
		}

		/// <summary>
		/// Waits until an event of the type is recorded and returns the first one, cast to T. A T
		/// that does not fit the wrapper throws InvalidCastException.
		/// </summary>
		T Await<T> (int type) where T : Event
		{
			Native.Wait (() => events.Any (e => e.Type == type));
			return (T) events.First (e => e.Type == type).Event;
		}

		[Fact]
		public void PointerEnterMotionClickAndLeave ()
		{
			// Clearing first stops events from the constructor's pointer move from answering the
			// waits below.
			events.Clear ();
			Native.XDoTool ($"mousemove --window {Native.XId (surface)} 50 40");
			var enter = Await<CrossingEvent> (Enter);
			Assert.IsType<MotionEvent> (Await<MotionEvent> (Motion));
			Native.XDoTool ("click 3");
			Assert.Equal (3U, Await<ButtonEvent> (ButtonPress).Button);
			Assert.Equal (3U, Await<ButtonEvent> (ButtonRelease).Button);
			// Moving back to 300,300 leaves the 200×150 surface, which produces the Leave.
			Native.XDoTool ($"mousemove --window {Native.XId (surface)} 300 300");
			var leave = Await<CrossingEvent> (Leave);

			Assert.Equal ((CrossingMode.Normal, NotifyType.Ancestor, false), (enter.Mode, enter.Detail, enter.Focus));
			Assert.Equal ((CrossingMode.Normal, NotifyType.Ancestor, false), (leave.Mode, leave.Detail, leave.Focus));
		}

		[Fact]
		public void ShiftedKeyPress ()
		{
			// The surface takes keyboard focus so the key events go to it.
			Native.XDoTool ($"windowfocus {Native.XId (surface)}");
			Native.XDoTool ("keydown shift key a keyup shift");
			// Shift down, a, shift up gives two presses and two releases. Once the second release
			// is seen, both presses are already in the list.
			Native.Wait (() => events.Count (e => e.Type == KeyRelease) == 2);
			var presses = events.Where (e => e.Type == KeyPress).Select (e => (KeyEvent) e.Event).ToList ();
			// The presses are in typing order: Shift first, then a.
			var shift = presses [0];
			var a = presses [1];

			Assert.Equal ((0xffe1U /* Shift_L */, 50U, true), (shift.Keyval, shift.Keycode, shift.IsModifier));
			Assert.Equal ((0x41U /* A */, 38U, false, 1U, 0U), (a.Keyval, a.Keycode, a.IsModifier, a.Level, a.Layout));
			Assert.Equal (ModifierType.ShiftMask, a.ConsumedModifiers & ModifierType.ShiftMask);
			// GetMatch gives the lowercase keyval with Shift as the modifier. That is the pair
			// Matches reports as Exact below.
			Assert.True (a.GetMatch (out uint keyval, out ModifierType modifiers));
			Assert.Equal ((0x61U /* a */, ModifierType.ShiftMask), (keyval, modifiers));
			Assert.Equal (KeyMatch.Exact, a.Matches (0x61, ModifierType.ShiftMask));
			Assert.Equal (KeyMatch.None, a.Matches (0x62 /* b */, ModifierType.NoModifierMask));
		}

		[Fact]
		public void WheelScrolls ()
		{
			Native.XDoTool ($"mousemove --window {Native.XId (surface)} 50 40");
			events.Clear ();
			// Buttons 4 and 5 are the X wheel up and down buttons, and each gives one Scroll
			// event.
			Native.XDoTool ("click 4 click 5");
			Native.Wait (() => events.Count (e => e.Type == Scroll) == 2);
			var scrolls = events.Where (e => e.Type == Scroll).Select (e => (ScrollEvent) e.Event).ToList ();
			// Each scroll is paired with its expected direction and vertical delta: up gives -1.0
			// and down gives 1.0, while the horizontal delta is 0 for both.
			foreach (var (scroll, direction, dy) in new [] { (scrolls [0], ScrollDirection.Up, -1.0), (scrolls [1], ScrollDirection.Down, 1.0) }) {
				scroll.GetDeltas (out double deltaX, out double deltaY);
				Assert.Equal ((direction, 0.0, dy), (scroll.Direction, deltaX, deltaY));
				Assert.Equal ((ScrollUnit.Wheel, false, ScrollRelativeDirection.Unknown), (scroll.Unit, scroll.IsStop, scroll.RelativeDirection));
			}
		}

		[Fact]
		public void FocusInAndOut ()
		{
			// A second surface takes focus first, so focusing the test surface is a real change
			// that produces a Focus event.
			var other = new Surface (Native.Display);
			Native.Present (other, 50, 50);
			Native.XDoTool ($"windowfocus {Native.XId (other)}");
			events.Clear ();
			Native.XDoTool ($"windowfocus {Native.XId (surface)}");
			var focusIn = Await<FocusEvent> (Focus);
			Native.XDoTool ($"windowfocus {Native.XId (other)}");
			Native.Wait (() => events.Count (e => e.Type == Focus) == 2);
			// The last Focus event is the one for losing focus.
			var focusOut = (FocusEvent) events.Last (e => e.Type == Focus).Event;
			Assert.Equal ((true, false), (focusIn.In, focusOut.In));
			other.Destroy ();
		}

		[Fact]
		public void DragAndDropOntoTheSurface ()
		{
			// The surface accepts what is dragged over it, as a drop target does.
			surface.Event += (o, args) => {
				int type = Native.gdk_event_get_event_type (args.Event);
				// Status is set on enter and on each motion, both of which come before the drop.
				if (type == DragEnter || type == DragMotion)
					Native.gdk_drop_status (new DNDEvent (args.Event).Drop.Handle, 1, 1);
			};
			var source = new Surface (Native.Display);
			Native.Present (source, 60, 60);
			// Moves the target to x 300 so it sits apart from the 60×60 source.
			Native.XDoTool ($"windowmove {Native.XId (surface)} 300 0");
			Native.XDoTool ($"mousemove --window {Native.XId (source)} 10 10");
			events.Clear ();
			// Starts a drag from the source with one byte of text/plain content. The two moves
			// after it carry the pointer onto the target.
			Native.DragSurface (source, new ContentProvider ("text/plain", new GLib.Bytes (new byte[] { 0x41 })));
			Native.XDoTool ($"mousemove --window {Native.XId (surface)} 20 20");
			Native.XDoTool ($"mousemove --window {Native.XId (surface)} 30 30");
			var enter = Await<DNDEvent> (DragEnter);
			Native.XDoTool ("click 1");
			var drop = Await<DNDEvent> (DropStart);

			Assert.NotNull (enter.Drop);
			// Enter and drop start wrap the same native drop object.
			Assert.Equal (enter.Drop.Handle, drop.Drop.Handle);
			// The drop is finished natively before the source surface is destroyed.
			Native.gdk_drop_finish (drop.Drop.Handle, 1);
			source.Destroy ();
		}

		[Fact]
		public void GrabOfAnAutohidePopupBreaks ()
		{
			// A popup of the test surface with the flag set to true; the grab that this test
			// breaks belongs to it.
			var popup = new Surface (surface, true);
			var popupEvents = new List<int> ();
			GrabBrokenEvent broken = null;
			popup.Event += (o, args) => {
				int type = Native.gdk_event_get_event_type (args.Event);
				popupEvents.Add (type);
				// Every type number goes into popupEvents, but only GrabBroken is wrapped.
				if (type == GrabBroken)
					broken = new GrabBrokenEvent (args.Event);
			};
			// A 1×1 anchor at 10,10 with both anchors north-west places the popup's corner there.
			var layout = new PopupLayout (new Rectangle { X = 10, Y = 10, Width = 1, Height = 1 }, Gravity.NorthWest, Gravity.NorthWest);
			Assert.True (Native.gdk_popup_present (popup.Handle, 50, 40, layout.Handle));
			Native.Wait (() => popup.Mapped);
			// Unmapping the popup from outside, as another client may, breaks its grab.
			Native.XDoTool ($"windowunmap {Native.XId (popup)}");
			Native.Wait (() => broken != null);
			// The broken grab was not implicit, and no surface holds the grab now.
			Assert.Equal ((false, null), (broken.Implicit, broken.GrabSurface));
		}

		[Fact]
		public void WindowManagerAsksToClose ()
		{
			// SendDelete asks for the surface to close, and the surface answers with a Delete
			// event.
			Native.SendDelete (surface);
			Assert.IsType<DeleteEvent> (Await<DeleteEvent> (Delete));
		}

		[Fact]
		public void EventClassesNameTheirNativeTypes ()
		{
			Assert.Equal ("GdkEvent", Event.GType.ToString ());
			Assert.Equal ("GdkButtonEvent", ButtonEvent.GType.ToString ());
			Assert.Equal ("GdkKeyEvent", KeyEvent.GType.ToString ());
			Assert.Equal ("GdkMotionEvent", MotionEvent.GType.ToString ());
			Assert.Equal ("GdkCrossingEvent", CrossingEvent.GType.ToString ());
			Assert.Equal ("GdkFocusEvent", FocusEvent.GType.ToString ());
			Assert.Equal ("GdkScrollEvent", ScrollEvent.GType.ToString ());
			Assert.Equal ("GdkDeleteEvent", DeleteEvent.GType.ToString ());
			Assert.Equal ("GdkGrabBrokenEvent", GrabBrokenEvent.GType.ToString ());
			Assert.Equal ("GdkProximityEvent", ProximityEvent.GType.ToString ());
			Assert.Equal ("GdkPadEvent", PadEvent.GType.ToString ());
			Assert.Equal ("GdkDNDEvent", DNDEvent.GType.ToString ());
		}
	}
}
