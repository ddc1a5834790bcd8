/*
 * Base for the value wrappers: each subclass records the .NET type it carries, exposes the value
 * boxed through ObjectValue and renders it as Label. Compare treats two wrappers as equal when
 * StrUtil.Compare accepts their Label strings, or when both are null. The protected Mark methods
 * raise RegisterChange with a change kind for listeners.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System;
	using System.Xml.Serialization;

	public abstract class BusinessType : BusinessObject {
		public delegate void ObjectChangeEventHandler(object sender, EventArgs e);

		private Type _t;

		public event ObjectChangeEventHandler RegisterChange;

		#region Properties

		[XmlIgnoreAttribute]
		public abstract object ObjectValue { get; set; }

		public Type DataType {
			get { return _t; }
		}

		public abstract string Label { get; }
		#endregion

		#region Ctors

		protected BusinessType(Type t) {
			this._t = t;
		}
		
		#endregion
		#region Events
		protected void MarkNew() {
			RegisterChange(this, new ObjectChangeEventArgs(ObjectChangeEventArgs.ChangeType.New));
		}

		protected void MarkClean() {
			RegisterChange(this, new ObjectChangeEventArgs(ObjectChangeEventArgs.ChangeType.Clean));
		}

		protected void MarkDirty() {
			RegisterChange(this, new ObjectChangeEventArgs(ObjectChangeEventArgs.ChangeType.Dirty));
		}

		protected void MarkDeleted() {
			RegisterChange(this, new ObjectChangeEventArgs(ObjectChangeEventArgs.ChangeType.Deleted));
		}
		#endregion

		#region Compare
		public static bool Compare(BusinessType bt1, BusinessType bt2) {
			if (bt1 != null && bt2 != null) {
				// Only the labels are passed, so neither the subclass nor DataType takes part in
				// the comparison.
				return StrUtil.Compare(bt1.Label, bt2.Label);
			}
			if (bt1 == null && bt2 == null) {
				return true;
			}
			return false;
		}
		#endregion
	}
}
