/*
 * Exposes the first signal argument, cast directly to Gdk.DragSurfaceSize.
 */
namespace Gdk {
	public class ComputeDragSurfaceSizeArgs : GLib.SignalArgs {
		public Gdk.DragSurfaceSize Size{
			get {
				return (Gdk.DragSurfaceSize) Args [0];
			}
		}

	}
}
