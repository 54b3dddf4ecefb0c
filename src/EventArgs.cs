/*
 * Exposes a signal's first argument as a raw native event pointer.
 */
namespace Gdk {
	using System;

	public class EventArgs : GLib.SignalArgs {
		public IntPtr Event{
			get {
				return (IntPtr) Args [0];
			}
		}

	}
}
