/*
 * Handler shape for a surface entering a monitor: a sender plus EnterMonitorArgs.
 */
namespace Gdk {

	using System;

	public delegate void EnterMonitorHandler(object o, EnterMonitorArgs args);

}
