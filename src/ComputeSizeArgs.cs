/*
 * Exposes the first signal argument, cast directly to Gdk.ToplevelSize.
 */
namespace Gdk {
	public class ComputeSizeArgs : GLib.SignalArgs {
		public Gdk.ToplevelSize Size{
			get {
				return (Gdk.ToplevelSize) Args [0];
			}
		}

	}
}
