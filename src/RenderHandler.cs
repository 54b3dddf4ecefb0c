/*
 * Handler shape for surface render requests: a sender plus RenderArgs with the region.
 */
namespace Gdk {

	using System;

	public delegate void RenderHandler(object o, RenderArgs args);

}
