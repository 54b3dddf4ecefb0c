/*
 * Handler shape for events reaching a surface: a sender and its EventArgs.
 */
namespace Gdk {

	using System;

	public delegate void EventHandler(object o, EventArgs args);

}
