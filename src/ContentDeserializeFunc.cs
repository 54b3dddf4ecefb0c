/*
 * Callback shape for registered deserializers, which report through the ContentDeserializer, not a
 * return.
 */
namespace Gdk {

	using System;

	public delegate void ContentDeserializeFunc(Gdk.ContentDeserializer deserializer);

}
