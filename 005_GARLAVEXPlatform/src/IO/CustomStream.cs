using System.IO;

namespace GARLAVEX.Platform.IO
{
	public class CustomStream : System.IO.MemoryStream
	{
		/// <summary>
		/// Stream.Dispose calls Close, so Dispose leaves the buffer readable too. Only
		/// CloseCustomStream releases it.
		/// </summary>
		public override void Close()
		{
			// override default so stream handle is not closed after using as xml source
		}

		public void CloseCustomStream()
		{
			base.Close();
		}

		~CustomStream()
		{
			CloseCustomStream();
		}


		public CustomStream(int capacity) : base(capacity) { }
		public CustomStream() : base() { }

	}


}
