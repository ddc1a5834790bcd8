/*
 * Stores a URL as a BusinessString, adding only constructors.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	public class URL : BusinessString {

		public URL(string url) : base(url) {}
		public URL() {}

	}
}
