/*
 * Drives GDK content serialization, deserialization and content providers through the managed
 * bindings. The Serialize and Deserialize helpers start an async native operation, capture its
 * IAsyncResult in the completion callback and wait for it. Each test then passes that result to
 * the matching Finish method. Managed serializers, deserializers and a ContentProvider subclass
 * show that native calls reach managed code, and that errors they report come back as
 * GLib.GException. The constructor touches Native.Display so that every test starts with a display
 * present.
 */
using System;
using System.Text;
using Xunit;

namespace Gdk.Tests {

	public class ContentTests {

		/// <summary>
		/// This is the MIME type GDK's own string serializers handle. The tests pass non-ASCII text
		/// through it so UTF-8 is checked in both directions.
		/// </summary>
		const string Text = "text/plain;charset=utf-8";

		// GDK registers its own serializers and deserializers when GTK is initialised.
		public ContentTests ()
		{
			// xUnit builds a fresh instance for every test, so this check runs before each test
			// body.
			Assert.NotNull (Native.Display);
		}

		static GLib.IAsyncResult Serialize (GLib.OutputStream stream, string mime_type, GLib.Value value)
		{
			// result stays null until the completion callback fires, and the wait condition below
			// depends on that.
			GLib.IAsyncResult result = null;
			// The call uses I/O priority 0 and a null cancellable. The lambda stores the result,
			// which the helper returns for SerializeFinish.
			Content.SerializeAsync (stream, mime_type, value, 0, null, (o, res) => result = res);
			Native.Reuse (mime_type);
			Native.Wait (() => result != null);
			return result;
		}

		static GLib.IAsyncResult Deserialize (string text, string mime_type, GLib.GType type)
		{
			GLib.IAsyncResult result = null;
			// The input is an in-memory stream made from text, so the deserializer sees exactly
			// those bytes.
			Content.DeserializeAsync (Native.MemoryInput (text), mime_type, type, 0, null, (o, res) => result = res);
			Native.Reuse (mime_type);
			Native.Wait (() => result != null);
			return result;
		}

		[Fact]
		public void SerializeWritesTheString ()
		{
			var stream = Native.MemoryOutput ();
			// SerializeFinish returns true on success, and the bytes in the memory stream are then
			// compared as text.
			Assert.True (Content.SerializeFinish (Serialize (stream, Text, new GLib.Value ("grüße"))));
			Assert.Equal ("grüße", Native.Written (stream));
		}

		[Fact]
		public void DeserializeGivesTheStringBack ()
		{
			Assert.True (Content.DeserializeFinish (Deserialize ("grüße", Text, GLib.GType.String), out GLib.Value value));
			Assert.Equal ("grüße", value.Val);

			// No deserializer is registered for this MIME type. The async call still completes,
			// and the failure only appears when DeserializeFinish is called.
			var unknown = Deserialize ("x", "application/x-nothing-reads-this", GLib.GType.String);
			Assert.Throws<GLib.GException> (() => Content.DeserializeFinish (unknown, out value));
		}

		[Fact]
		public void RegisteredSerializerWritesAndFails ()
		{
			string seen = null;
			// The callback runs for every SerializeAsync on this MIME type. Each path through it
			// ends in exactly one of ReturnError or ReturnSuccess, which is why it returns right
			// after the error.
			Content.RegisterSerializer (GLib.GType.String, "application/x-test", serializer => {
				// For a string value this records "application/x-test gchararray 0"; the priority
				// 0 is the one passed to SerializeAsync.
				seen = $"{serializer.MimeType} {serializer.Gtype} {serializer.Priority}";
				string value = (string) serializer.Value.Val;
				if (value == "fail") {
					serializer.ReturnError (Native.Error ("refused"));
					return;
				}
				// Writes the upper-cased UTF-8 bytes, so "shout" arrives in the stream as "SHOUT".
				var bytes = Encoding.UTF8.GetBytes (value.ToUpperInvariant ());
				serializer.OutputStream.Write (bytes, (ulong) bytes.Length, null);
				serializer.ReturnSuccess ();
			});

			var stream = Native.MemoryOutput ();
			var result = Serialize (stream, "application/x-test", new GLib.Value ("shout"));
			// The IAsyncResult handed to the callback is the ContentSerializer itself, so it can
			// be cast to read the MIME type.
			Assert.Equal ("application/x-test", ((ContentSerializer) result).MimeType);
			Assert.True (Content.SerializeFinish (result));
			Assert.Equal ("SHOUT", Native.Written (stream));
			Assert.Equal ("application/x-test gchararray 0", seen);

			var failed = Serialize (Native.MemoryOutput (), "application/x-test", new GLib.Value ("fail"));
			// The error given to ReturnError surfaces from SerializeFinish as a GLib.GException
			// that carries its message.
			Assert.Equal ("refused", Assert.Throws<GLib.GException> (() => Content.SerializeFinish (failed)).Message);
		}

		[Fact]
		public void RegisteredDeserializerHandsItsValueBack ()
		{
			string seen = null;
			Content.RegisterDeserializer ("application/x-test-in", GLib.GType.String, deserializer => {
				seen = $"{deserializer.MimeType} {deserializer.Gtype}";
				var buffer = new byte [64];
				// One read of up to 64 bytes covers the short test inputs; n is the count actually
				// read and bounds the decode.
				long n = deserializer.InputStream.Read (buffer, (ulong) buffer.Length, null);
				string text = Encoding.UTF8.GetString (buffer, 0, (int) n);
				if (text == "fail") {
					deserializer.ReturnError (Native.Error ("unreadable"));
					return;
				}
				// The value set here is what DeserializeFinish hands back through its out
				// parameter.
				deserializer.Value = new GLib.Value (text.ToUpperInvariant ());
				deserializer.ReturnSuccess ();
			});

			var result = Deserialize ("quiet", "application/x-test-in", GLib.GType.String);
			Assert.Equal ("application/x-test-in", ((ContentDeserializer) result).MimeType);
			Assert.True (Content.DeserializeFinish (result, out GLib.Value value));
			Assert.Equal ("QUIET", value.Val);
			Assert.Equal ("application/x-test-in gchararray", seen);

			var failed = Deserialize ("fail", "application/x-test-in", GLib.GType.String);
			Assert.Equal ("unreadable", Assert.Throws<GLib.GException> (() => Content.DeserializeFinish (failed, out value)).Message);
		}

		/// <summary>
		/// Writes one MIME type from the provider into a fresh memory stream, waits for completion,
		/// asserts that the finish call succeeded and returns the written text.
		/// </summary>
		static string Write (ContentProvider provider, string mime_type)
		{
			var stream = Native.MemoryOutput ();
			GLib.IAsyncResult result = null;
			provider.WriteMimeTypeAsync (mime_type, stream, 0, null, (o, res) => result = res);
			Native.Wait (() => result != null);
			Assert.True (provider.WriteMimeTypeFinish (result));
			return Native.Written (stream);
		}

		[Fact]
		public void ProvidersOfferTheirContent ()
		{
			var value = new ContentProvider (new GLib.Value ("from a value"));
			var bytes = new ContentProvider ("text/x-test", new GLib.Bytes (Encoding.UTF8.GetBytes ("from bytes")));
			// The union offers its members' formats in array order, first the value provider and
			// then the bytes provider.
			var union = new ContentProvider (new [] { value, bytes });

			// A value provider's format is its GType name and a bytes provider's is its MIME type.
			// The union lists both in member order.
			Assert.Equal ("gchararray", Native.ToString (value.Formats));
			Assert.Equal ("gchararray", Native.ToString (value.RefStorableFormats ()));
			Assert.Equal ("text/x-test", Native.ToString (bytes.RefFormats ()));
			Assert.Equal ("text/x-test", Native.ToString (bytes.StorableFormats));
			Assert.Equal ("gchararray text/x-test", Native.ToString (union.RefFormats ()));
			Assert.Equal ("gchararray text/x-test", Native.ToString (union.Formats));

			// The union answers GetValue from the member that holds a value of that type.
			Assert.True (union.GetValue (GLib.GType.String, out GLib.Value got));
			Assert.Equal ("from a value", got.Val);
			// The bytes provider holds no string GValue, so GetValue throws rather than returning
			// false.
			Assert.Throws<GLib.GException> (() => bytes.GetValue (GLib.GType.String, out got));
			// Writing text/x-test through the union is served by its bytes member.
			Assert.Equal ("from bytes", Write (union, "text/x-test"));

			int changed = 0;
			bytes.ContentChanged += (o, e) => changed++;
			// ContentChanged is raised during EmitContentChanged, so the count is already 1 on the
			// next line.
			bytes.EmitContentChanged ();
			Assert.Equal (1, changed);
		}

		/// <summary>
		/// A managed ContentProvider whose overrides answer the native calls. It offers one MIME
		/// type, can decline to give a value, writes its own text and logs clipboard attach and
		/// detach.
		/// </summary>
		class OwnProvider : ContentProvider {
			public string Attached = "";
			public bool Declines;

			/// <summary>
			/// The cast makes a null argument pick the array overload of the base constructor.
			/// </summary>
			public OwnProvider () : base ((ContentProvider[]) null) {}

			protected override ContentFormats OnRefFormats ()
			{
				// Builds a format list holding exactly one MIME type; the count 1 matches the
				// array length.
				return new ContentFormats (Native.gdk_content_formats_new (new [] { "text/x-own" }, 1));
			}

			protected override bool OnGetValue (out GLib.Value value)
			{
				// Declines switches to the base behaviour at run time, so one instance can test
				// both answers.
				if (Declines)
					return base.OnGetValue (out value);
				value = new GLib.Value ("own value");
				return true;
			}

			protected override void OnWriteMimeTypeAsync (string mime_type, GLib.OutputStream stream, int io_priority, GLib.Cancellable cancellable, GLib.AsyncReadyCallback cb)
			{
				// The written text is "own " plus the requested MIME type, for example "own
				// text/x-own".
				var bytes = Encoding.UTF8.GetBytes ("own " + mime_type);
				stream.Write (bytes, (ulong) bytes.Length, cancellable);
				// The write above finishes before the task is created. A GLib.Task then completes
				// the async call with true for the finish method to read.
				var task = new GLib.Task (Handle, cancellable, cb);
				task.ReturnBoolean (true);
			}

			protected override bool OnWriteMimeTypeFinish (GLib.IAsyncResult result)
			{
				// Reads back the boolean that the Task in OnWriteMimeTypeAsync returned.
				return ((GLib.Task) result).PropagateBoolean ();
			}

			protected override void OnAttachClipboard (Clipboard clipboard)
			{
				// Appends "+" and the managed class name of the clipboard wrapper. The test
				// expects that name to be Clipboard.
				Attached += "+" + clipboard.GetType ().Name;
				base.OnAttachClipboard (clipboard);
			}

			protected override void OnDetachClipboard (Clipboard clipboard)
			{
				Attached += "-" + clipboard.GetType ().Name;
				base.OnDetachClipboard (clipboard);
			}
		}

		[Fact]
		public void OwnProviderAnswersTheNativeCalls ()
		{
			var provider = new OwnProvider ();
			Assert.Equal ("text/x-own", Native.ToString (provider.RefFormats ()));
			Assert.Equal ("text/x-own", Native.ToString (provider.Formats));
			Assert.True (provider.GetValue (GLib.GType.String, out GLib.Value value));
			Assert.Equal ("own value", value.Val);
			provider.Declines = true;
			// The base class has no value; a managed override reports that without an error.
			Assert.False (provider.GetValue (GLib.GType.String, out value));
			// Write goes through OnWriteMimeTypeAsync and then OnWriteMimeTypeFinish on the
			// managed override.
			Assert.Equal ("own text/x-own", Write (provider, "text/x-own"));

			// Setting the provider on a clipboard and then clearing it runs attach and then
			// detach, which gives "+Clipboard-Clipboard".
			Native.SetClipboard (provider);
			Native.SetClipboard (null);
			Assert.Equal ("+Clipboard-Clipboard", provider.Attached);
		}

		[Fact]
		public void FileListsKeepTheirFiles ()
		{
			GLib.IFile[] files = { GLib.FileFactory.NewForPath ("/tmp/a.txt"), GLib.FileFactory.NewForPath ("/tmp/b.txt") };
			// The same two files as a GLib.SList, so both the array and the list constructors are
			// checked.
			var list = new GLib.SList (files, typeof (GLib.IFile), false, false);

			foreach (var fileList in new [] { new FileList (files), new FileList (list) }) {
				var paths = new System.Collections.Generic.List<string> ();
				// Files yields native objects. Each is turned back into an IFile through
				// FileAdapter to read its path, and the order must match the input.
				foreach (GLib.Object file in fileList.Files)
					paths.Add (GLib.FileAdapter.GetObject (file).Path);
				Assert.Equal (new [] { "/tmp/a.txt", "/tmp/b.txt" }, paths);
			}
		}
	}
}
