/*
 * An Entity that adds only a string Path, stored and returned unchanged.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	public class Image : Entity {

		#region Properties
		private string _path;
		public string Path {
			get {
				return _path;
			}
			set {
				_path = value;
			}
		}
		#endregion

		#region Ctors
		public Image() : base() { }
		#endregion
	}
}
