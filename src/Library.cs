namespace Gdk {

	/// <summary>
	/// The native libraries that the bindings load their functions from.
	/// </summary>
	internal enum Library {
		Gdk,
		Gio,
	}
}
