/*
 * Holds one batch row for a Windows Forms list: a batch id, a register number and open and close
 * times. Each of these has a display string that its property setter rebuilds on every assignment.
 * The public constructor fills the fields through those setters, so the strings are ready as soon
 * as the row exists. TitleBatchRowData uses the protected constructor to make a header row whose
 * strings are given directly and whose data fields stay unset.
 */
using GARLAVEX.Platform.BusinessTypes;
using System.Windows.Forms;

namespace GARLAVEX.SBA.POSConnect {
	public class BatchRowData {
		public enum BatchRowStyle {
			Normal = 0,
			Title = 1
		}

		BatchRowStyle _style;
		ButtonState _state;
		BusinessId _id;
		int _register;
		GARLAVEX.Platform.BusinessTypes.BusinessDateTime _opened;
		GARLAVEX.Platform.BusinessTypes.BusinessDateTime _closed;
		
		protected string _batchString;
		protected string _registerString;
		protected string _openedString;
		protected string _closedString;
		bool _processed;

		/// <summary>
		/// Only subclasses can call this; it leaves id, register and times at their defaults, so
		/// the caller must set the display strings itself.
		/// </summary>
		protected BatchRowData(BatchRowStyle style, bool check) {
			_style = style;
			if (check) _state = ButtonState.Checked;
			else       _state = ButtonState.Normal;
		}
		/// <summary>
		/// Data rows start Checked, and assigning through the properties rather than the fields is
		/// what fills the matching display strings.
		/// </summary>
		public BatchRowData(BusinessId id, int register, BusinessDateTime opened, BusinessDateTime closed,bool processed) {
			_style = BatchRowStyle.Normal;
			_state = ButtonState.Checked;

			Id = id;
			Register = register;
			Opened = opened;
			Closed = closed;
			_processed = processed;
		}
		public override string ToString() { return _batchString; }
		public override bool Equals(object obj) {
			BatchRowData o = obj as BatchRowData;
			if (o == null) return false;

			// Id and register are compared by value, while the two times below are compared
			// differently.
			bool eqs = (o.Id.Value == Id.Value);
			eqs = eqs && (o._register == _register);
			// Casting both sides to object makes == a reference comparison, bypassing any operator
			// that BusinessDateTime may define.
			eqs = eqs && ((object)o._closed == (object)_closed);
			eqs = eqs && ((object)o._opened == (object)_opened);
			return eqs;
		}
		public override int GetHashCode() { return base.GetHashCode (); }

		public BatchRowStyle Style { get { return _style; } }
		public ButtonState State {
			get { return _state; }
			set { _state = value; }
		}
		public bool Processed {
			get { return _processed; }
			set { _processed = value; }
		}
		public BusinessId Id {
			get { return _id; }
			set {
				_id = value;
				_batchString = string.Format("Batch {0}", _id.Value);
			}
		}
        public string BatchString {
            get { return _batchString; }
        }
		public int Register {
			get { return _register; }
			set {
				_register = value;
				// For example, register 3 yields "Register #3".
				_registerString = string.Format ("Register #{0}", _register);
			}
		}
        public string RegisterString {
            get { return _registerString; }
        }
		public BusinessDateTime Opened {
			get { return _opened; }
			set {
				_opened = value;
				// Format "g" is the current culture's short date followed by its short time.
				_openedString = _opened.Value.ToString("g");
			}
		}
        public string OpenedString {
            get { return _openedString; }
        }
		public BusinessDateTime Closed {
			get { return _closed; }
			set {
				_closed = value;
				_closedString = _closed.Value.ToString("g");
			}
		}
        public string ClosedString {
            get { return _closedString; }
        }
	}
	public class TitleBatchRowData : BatchRowData {
		/// <summary>
		/// Title rows always start Checked, and these four strings are stored exactly as the caller
		/// passed them.
		/// </summary>
		public TitleBatchRowData(string batch, string register, string opened, string closed) : base(BatchRowStyle.Title,true) {
			_batchString = batch;
			_registerString = register;
			_openedString = opened;
			_closedString = closed;
		}
	}
}
