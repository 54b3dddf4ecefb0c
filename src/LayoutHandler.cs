/*
 * Handler shape for surface layout notifications: a sender plus LayoutArgs with the size.
 */
namespace Gdk {

	using System;

	public delegate void LayoutHandler(object o, LayoutArgs args);

}
