/*
 * Exposes a monitor signal's first argument, cast to Gdk.Monitor.
 */
namespace Gdk {
	public class EnterMonitorArgs : GLib.SignalArgs {
		public Gdk.Monitor Monitor{
			get {
				return (Gdk.Monitor) Args [0];
			}
		}

	}
}
