/*
 * A user control that acts as a two-part toggle: an image button and a text button sit side by
 * side in a one-row table, and clicking either one flips Checked, which swaps the image between
 * the checked and unchecked files. OnInit creates the children and attaches the click handlers
 * before view state loads. That lets LoadViewState write the image back into a live button and
 * lets postback clicks reach the toggle. The checked flag, image URL and Data object travel
 * between requests in this control's view state, while Text and Width are held only by the text
 * button itself.
 */
namespace GARLAVEX.Platform.UI.Controls
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Security.Permissions;

    [Serializable()]
	public class CheckedTextBox : UserControl, INamingContainer
	{
        /// <summary>
        /// Filled by CreateChildControls, which treats a non-null field as already created.
        /// </summary>
        protected Table idTable = null;
        protected TableRow idTableRow = null;
        protected TableCell idTableCell1 = null;
        protected TableCell idTableCell2 = null;
		/// <summary>
		/// Also reachable and replaceable through ImageControl and ButtonControl.
		/// </summary>
		protected ImageButton idCheckedButton = null;
		protected Button idTextButton = null;

		/// <summary>
		/// Points to the same file as strDefaultImage. Checked uses strDefaultImage when clearing,
		/// and CreateChildControls uses uncheckedImage for the first image.
		/// </summary>
		private const string checkedImage = "Images/CheckBoxON.gif";
		private const string uncheckedImage = "Images/CheckBoxOFF.gif";
		private const string EmptyString = "";
		private const bool fCheckedDefault = false;
		private const string strDefaultImage = "Images/CheckBoxOFF.gif";
		/// <summary>
		/// Pixel sizes applied to the row, cells and buttons in CreateChildControls.
		/// </summary>
		private const int DefaultHeight = 38;
		private const int DefaultCheckWidth = 39;
		private const int DefaultTextWidth = 130;

		/// <summary>
		/// A plain field, so it survives a postback only through SaveViewState and LoadViewState.
		/// </summary>
		private bool _fCheckedState = false;
        /// <summary>
        /// Saved in view state, so an assigned object has to be one that view state can serialize.
        /// </summary>
        private Object _objData = null;

        /// <summary>
        /// Visibility is the control's own and goes to the child buttons too.
        /// </summary>
        [CategoryAttribute("Behavior"), 
        DefaultValue(true),
        Bindable(true), 
        Browsable(true)]
        public override bool Visible
        {
            set
            {
                // Sets this control's visibility first, then copies it to each button that already
                // exists.
                base.Visible = value;
                if (idCheckedButton != null)
                    this.idCheckedButton.Visible = value;
                if (idTextButton != null)
                    this.idTextButton.Visible = value;
            }
            get
            {
                // A child's Visible asks this control's, so it is not read here.
                return base.Visible;
            }
        }

        /// <summary>
        /// The raw flag: setting it leaves the image alone, unlike Checked.
        /// </summary>
        [CategoryAttribute("Misc"), 
        DefaultValue(fCheckedDefault),
        Bindable(true), 
        Browsable(true)]
        public bool CheckedState
        {
            set
            {
                _fCheckedState = value;
            }
            get
            {
                return _fCheckedState;
            }
        }

        [CategoryAttribute("Misc"), 
        DefaultValue(null),
        Bindable(true), 
        Browsable(true)]
        public Object Data
        {
            set
            {
                _objData = value;
            }
            get
            {
                return _objData;
            }
        }

        /// <summary>
        /// Reads and writes the image button's ImageUrl. Before the button exists, a set is dropped
        /// and a get returns strDefaultImage.
        /// </summary>
        [CategoryAttribute("Appearance"), 
        DefaultValue(strDefaultImage), 
        Bindable(true), 
        Browsable(true)]
        public string CheckedStateImage
        {
            set
            {
                if (this.idCheckedButton != null)
                    this.idCheckedButton.ImageUrl = value;
            }
            get
            {
                string strImage = strDefaultImage;
                if (this.idCheckedButton != null)
                    strImage = this.idCheckedButton.ImageUrl;
                return strImage;
            }
        }

        /// <summary>
        /// Stored on the text button; before it exists, a set is dropped and a get returns an empty
        /// string.
        /// </summary>
        [CategoryAttribute("Appearance"), 
        DefaultValue(EmptyString), 
        Bindable(true), 
        Browsable(true)]
        public string Text
        {
            set
            {
                if (this.idTextButton != null)
                    this.idTextButton.Text = value;
            }
            get
            {
                string strText = EmptyString;
                if (this.idTextButton != null)
                    strText = this.idTextButton.Text;
                return strText;
            }
        }

        /// <summary>
        /// Sizes only the text button. The int default converts implicitly to a pixel Unit, so 130
        /// means 130 pixels.
        /// </summary>
        [CategoryAttribute("Layout"), 
        DefaultValue(DefaultTextWidth), 
        Bindable(true), 
        Browsable(true)]
        public Unit Width
        {
            set
            {
                if (this.idTextButton != null)
                    this.idTextButton.Width = value;
            }
            get
            {
                Unit units = DefaultTextWidth;
                if (this.idTextButton != null)
                    units = this.idTextButton.Width;
                return units;
            }
        }

        /// <summary>
        /// Setting replaces the reference that the other properties read and that
        /// CreateChildControls checks before creating its own image button.
        /// </summary>
        [CategoryAttribute("Controls"), 
        Bindable(true), 
        Browsable(true)]
        public ImageButton ImageControl
        {
            set
            {
                idCheckedButton = value;
            }
            get
            {
                return idCheckedButton;
            }
        }

        /// <summary>
        /// Same as ImageControl, for the text button.
        /// </summary>
        [CategoryAttribute("Controls"), 
        Bindable(true), 
        Browsable(true)]
        public Button ButtonControl
        {
            set
            {
                idTextButton = value;
            }
            get
            {
                return idTextButton;
            }
        }

        /// <summary>
        /// Changes the image only when the value actually changes, so setting the current value
        /// again leaves a custom image in place.
        /// </summary>
        [CategoryAttribute("Misc"), 
        DefaultValue(false), 
        Bindable(true), 
        Browsable(true)]
        public bool Checked 
        {
            set
            {
                if ( CheckedState != value)
                {
                    CheckedState = value;
                    if ( CheckedState)
                        CheckedStateImage = checkedImage;
                    else
                        CheckedStateImage = strDefaultImage;
                }
            }
            get
            {
                return CheckedState;
            }
        }

		/// <summary>
		/// Slot order must match LoadViewState: base state, flag, image URL, Data.
		/// </summary>
		protected override object SaveViewState()
		{
            object[] values = new object[4];
            values[0] = base.SaveViewState();
            values[1] = CheckedState;
            values[2] = CheckedStateImage;
            values[3] = Data;
            return values;
        }

        /// <summary>
        /// Null slots are skipped, so any missing piece keeps its current value. The flag goes
        /// through CheckedState, and the image is taken from its own slot.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] values = (object[])savedState;
                if ( values != null)
                {
                    if ( values[0] != null)
                        base.LoadViewState(values[0]);
                    if (values[1] != null)
                        CheckedState = (bool)values[1];
                    // Needs the image button to exist, which OnInit ensures because Init runs
                    // before view state is loaded.
                    if ( values[2] != null)
                        CheckedStateImage = (string)values[2];
                    if ( values[3] != null)
                        Data = (Object)values[3];
                }
            }
        }

        /// <summary>
        /// Create the contained buttons.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Each piece is built only when its field is null, so repeat calls, or buttons
            // assigned earlier through ImageControl and ButtonControl, are not replaced. The
            // nesting is table, row, two cells, and one button in each cell.
            if (this.idTable == null)
            {
                this.idTable = new Table();
                this.Controls.Add(this.idTable);
            }           
            if (this.idTableRow == null)
            {
                this.idTableRow = new TableRow();
                this.idTableRow.Height = DefaultHeight;
                this.idTable.Controls.Add(this.idTableRow);
            }
            if (this.idTableCell1 == null)
            {
                this.idTableCell1 = new TableCell();
                this.idTableCell1.Height = DefaultHeight;
                this.idTableCell1.Width = DefaultCheckWidth;
                this.idTableRow.Controls.Add(this.idTableCell1);
            }
            if ( this.idTableCell2 == null)
            {
                this.idTableCell2 = new TableCell();
                this.idTableCell2.VerticalAlign = VerticalAlign.Top;
                this.idTableCell2.Height = DefaultHeight;
                this.idTableCell2.Width = DefaultTextWidth;
                this.idTableRow.Controls.Add(this.idTableCell2);
            }
            if (this.idCheckedButton == null)
            {
                this.idCheckedButton = new ImageButton();
                // Validation is turned off so clicks toggle without triggering page validation.
                this.idCheckedButton.CausesValidation = false;
                this.idCheckedButton.BorderWidth = 0;
                this.idCheckedButton.BorderColor = Color.Transparent;
                this.idCheckedButton.ImageUrl = uncheckedImage;
                
                this.idCheckedButton.Height = DefaultHeight;
                this.idCheckedButton.Width = DefaultCheckWidth;

                idTableCell1.Controls.Add(this.idCheckedButton);
            }

            if (this.idTextButton == null)
            {
                this.idTextButton = new Button();
                // Same as the image button: clicking the caption doesn't run page validation.
                this.idTextButton.CausesValidation = false;
                this.idTextButton.BorderWidth = Unit.Pixel(1);
                this.idTextButton.BorderColor = Color.DarkGray;
                this.idTextButton.BackColor = Color.Gainsboro;    

                this.idTextButton.Height = DefaultHeight;
                this.idTextButton.Width = DefaultTextWidth;

                idTableCell2.Controls.Add(this.idTextButton);
            }
        }

        /// <summary>
        /// Ensure the child controls exist on the first load.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // OnInit has already called EnsureChildControls, so this call finds the children built
            // and does nothing further.
            if (! IsPostBack)
                EnsureChildControls();
        }

        /// <summary>
        /// Fire any wire-up events.  Necessary for post backs.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // The buttons are made first, so their Click handlers are attached.
            EnsureChildControls();
            // InitializeComponent attaches both Click handlers and Page_Load. Because it runs on
            // every Init, the handlers are in place again on each request, which postback click
            // events depend on.
            InitializeComponent();
            base.OnInit(e);
        }


        /// <summary>
        /// Fire any wire-up events.  Necessary for post backs.
        /// </summary>
        private void InitializeComponent()
        {
            if (this.idCheckedButton != null)
                this.idCheckedButton.Click += new ImageClickEventHandler(this.idCheckedButton_Click);
            if (this.idTextButton != null)
                this.idTextButton.Click += new EventHandler(this.idTextButton_Click);
            this.Load += new EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Change "Checked" state to the opposite as it currently exists.
        /// </summary>
        public void ToggleState()
        {
            // Goes through Checked rather than CheckedState so the image follows the new state.
            if ( CheckedState == true)
                Checked = false;
            else
                Checked = true;
        }

        /// <summary>
        /// Respond to a postback event related to the image button.  This is used by UI code, not application code.
        /// </summary>
        private void idCheckedButton_Click(System.Object sender, ImageClickEventArgs e)
        {
            // Runs while postback events are handled, after view state has restored the previous
            // flag, so the toggle starts from the saved value.
            ToggleState();
        }
        
        /// <summary>
        /// Respond to a postback event related to the text button.  This is used by UI code, not application code.
        /// </summary>
        private void idTextButton_Click(System.Object sender, EventArgs e)
        {
            // The same toggle as the image button, so clicking the caption also checks or
            // unchecks.
            ToggleState();
        }
    }
}
