/*
 * Handler shape for a surface leaving a monitor: a sender plus LeaveMonitorArgs.
 */
namespace Gdk {

	using System;

	public delegate void LeaveMonitorHandler(object o, LeaveMonitorArgs args);

}
