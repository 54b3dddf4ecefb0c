/*
 * Callback shape for registered serializers, which report through the ContentSerializer, not a
 * return.
 */
namespace Gdk {

	using System;

	public delegate void ContentSerializeFunc(Gdk.ContentSerializer serializer);

}
