/*
 * Records a file's name and its size as a long. Name overrides the base entity's name so that this
 * class's own field backs it.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using System.Security;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for FileManifest.
	/// </summary>
	public class FileManifest : GARLAVEX.Platform.Entity
	{
		public FileManifest() : base()
		{
		}
		#region Local Attributes
		private BusinessString _name;
		private long _size;
		#endregion

		#region Public Properties
		public override BusinessString Name 
		{
			get { return _name; }
			set { _name = value; }
		}

		public long Size 
		{
			get { return _size; }
			set { _size = value; }
		}
		#endregion

	}
}
