/*
 * Event arguments carrying which change kind a BusinessType reported through RegisterChange.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System;

	internal class ObjectChangeEventArgs : System.EventArgs {
		public enum ChangeType {
			Clean,
			Dirty,
			New,
			Deleted
		}

		private ChangeType _changeType;

		public ObjectChangeEventArgs(ChangeType change) {
			_changeType = change;
		}
	}
}
