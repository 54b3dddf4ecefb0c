/*
 * Handler shape for drag-surface size requests: a sender plus ComputeDragSurfaceSizeArgs.
 */
namespace Gdk {

	using System;

	public delegate void ComputeDragSurfaceSizeHandler(object o, ComputeDragSurfaceSizeArgs args);

}
