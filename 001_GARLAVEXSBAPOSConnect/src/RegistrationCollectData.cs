/*
 * Collects company, contact and profile details across three pages of one dialog and sends them to
 * a web service to register the product. Next and Previous change which panel in _panelList is
 * visible. Each panel's VisibleChanged handler then re-runs that page's required-field check,
 * which decides whether the shared Next button is enabled. TextChanged on the required fields runs
 * the same checks while the user types. The chosen country decides whether the state comes from a
 * fixed list or a free-text box, and both sit in the same spot. On load the dialog records first
 * or repeat opening in the machine registration status and reports it to the service; a successful
 * send marks the status as registered.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

// GARLAVEX Namespaces
using GARLAVEX.Platform;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Three-page registration wizard. All three panels are docked to fill the same area and only
	/// one is visible at a time; _panelIndex (0 to 2) tracks the visible one. On the last page Next
	/// closes the dialog with Yes when the registration has been sent.
	/// </summary>
	public class RegistrationCollectData : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.PictureBox bannerPicture;
		private System.Windows.Forms.LinkLabel garlavexLink;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button prevButton;
		private System.Windows.Forms.Label companyInformationLabel;
		private System.Windows.Forms.Panel companyInfoPanel;
		private System.Windows.Forms.Label companyNameLabel;
		private System.Windows.Forms.TextBox companyNameText;
		private System.Windows.Forms.TextBox companyCityText;
		private System.Windows.Forms.Label companyCityLabel;
		private System.Windows.Forms.Label companyStateLabel;
		private System.Windows.Forms.ComboBox companyStateCombo;
		private System.Windows.Forms.TextBox companyZipText;
		private System.Windows.Forms.Label companyZipLabel;
		private System.Windows.Forms.Label companyCountryLabel;
		private System.Windows.Forms.TextBox companyPhoneText;
		private System.Windows.Forms.Label companyPhoneLabel;
		private System.Windows.Forms.TextBox companyFaxText;
		private System.Windows.Forms.Label companyFaxLabel;
		private System.Windows.Forms.ComboBox companyCountryCombo;
		private System.Windows.Forms.Panel contactInfoPanel;
		private System.Windows.Forms.TextBox contactEmailText;
		private System.Windows.Forms.TextBox contactPhoneText;
		private System.Windows.Forms.Label contactEmailLabel;
		private System.Windows.Forms.Label contactPhoneLabel;
		private System.Windows.Forms.TextBox contactLastNameText;
		private System.Windows.Forms.Label contactLastNameLabel;
		private System.Windows.Forms.TextBox contactFirstNameText;
		private System.Windows.Forms.Label contactFirstNameLabel;
		private System.Windows.Forms.Label contactInformationLabel;
		private System.Windows.Forms.Panel companyProfilePanel;
		private System.Windows.Forms.Label profileIndustryLabel;
		private System.Windows.Forms.Label profileRevenueLabel;
		private System.Windows.Forms.Label profileEmployeeLabel;
		private System.Windows.Forms.Label companyProfileLabel;
		private System.Windows.Forms.ComboBox profileIndustryCombo;
		private System.Windows.Forms.ComboBox profileRevenueCombo;
		private System.Windows.Forms.ComboBox profileEmployeeCombo;
		private System.Windows.Forms.LinkLabel msftLink;
		/// <summary>
		/// Index into _panelList of the page now shown. nextButton_Click and prevButton_Click keep
		/// it between 0 and 2, and it must always name the one visible panel.
		/// </summary>
		private int _panelIndex;
		private System.Windows.Forms.TextBox companyAddressText;
		private System.Windows.Forms.Label companyAddressLabel;
		/// <summary>
		/// Sits at the same location as companyStateCombo, and only one of the two is visible at a
		/// time. companyCountryCombo_SelectedIndexChanged swaps them, and nextButton_Click reads
		/// whichever one the country selects.
		/// </summary>
		private System.Windows.Forms.TextBox companyStateText;
		private System.Windows.Forms.Label microsoftContactLabel;
		private System.Windows.Forms.CheckBox microsoftAddressCheck;
		private System.Windows.Forms.CheckBox microsoftPhoneCheck;
		private System.Windows.Forms.CheckBox microsoftEmailCheck;
		private System.Windows.Forms.CheckBox partnerEmailCheck;
		private System.Windows.Forms.CheckBox partnerPhoneCheck;
		private System.Windows.Forms.CheckBox partnerAddressCheck;
		private System.Windows.Forms.Label partnerContactLabel;
        /// <summary>
        /// Page order of the wizard. Position 0 is company info, 1 is contact info and 2 is
        /// profile. This order comes from the list, not from the order the panels were added to the
        /// form's Controls.
        /// </summary>
        private ArrayList _panelList;

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls first, then fills the industry, state and country lists, then
		/// records the page order. The panel fields are null until InitializeComponent has run, so
		/// the list must be filled after it.
		/// </summary>
		public RegistrationCollectData()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Matches the designer state, where companyInfoPanel is the only panel left visible.
            _panelIndex = 0;

            // Filled here rather than in the designer. DropDownList style means the user can pick
            // only these strings, and the strings themselves are what get sent as Industry.
            profileIndustryCombo.Items.AddRange(new object[] {
                "Apparel & Soft Lines",
                "Bar/Restaurants(Table Service)", 
                "Building Materials & Garden/Farm", 
                "Convenience/Gas", 
                "Department Stores", 
                "Discounters/Mass Merchandisers", 
                "Entertainment", 
                "Grocery/Specialty Foods", 
                "Hard Lines", 
                "Hotel and Motel", 
                "Non-store Retailers", 
                "Pharmacies and Drug Stores", 
                "Quick Service Restaurants (QSR)", 
                "Unknown Hospitality", 
                "Travel & Reservation Services", 
                "Warehouse Clubs & Superstores", 
                "Whole Trade: Durable Goods", 
                "Whole Trade: Non-Durable Goods", 
                "Other Retail", 
                "Wholesale", 
                "Manufacturing", 
                "No Answer"});
            
            // Holds both US states and Canadian provinces. It serves only those two countries; see
            // the country handler.
            companyStateCombo.Items.AddRange(new object[] {
                "Alabama", 
                "Alaska", 
                "Alberta", 
                "Arizona", 
                "Arkansas", 
                "British Columbia", 
                "California", 
                "Colorado", 
                "Connecticut", 
                "Delaware", 
                "Florida", 
                "Georgia", 
                "Hawaii", 
                "Idaho", 
                "Illinois", 
                "Indiana", 
                "Iowa", 
                "Kansas", 
                "Kentucky", 
                "Louisiana", 
                "Maine", 
                "Manitoba", 
                "Maryland", 
                "Massachusetts", 
                "Michigan", 
                "Minnesota", 
                "Mississippi", 
                "Missouri", 
                "Montana", 
                "Nebraska", 
                "Nevada", 
                "New Brunswick", 
                "New Hampshire", 
                "New Mexico", 
                "New York", 
                "Newfoundland and Labrador", 
                "North Carolina", 
                "North Dakota", 
                "Northwest Territories", 
                "Nova Scotia", 
                "Nunavut", 
                "Ohio", 
                "Oklahoma", 
                "Ontario", 
                "Oregon", 
                "Pennsylvania", 
                "Prince Edward Island", 
                "Quebec", 
                "Rhode Island", 
                "Saskatchewan", 
                "South Carolina", 
                "South Dakota", 
                "Tennessee", 
                "Texas", 
                "Utah", 
                "Vermont", 
                "Virginia", 
                "Washington", 
                "Washington, DC", 
                "West Virginia", 
                "Wisconsin", 
                "Wyoming", 
                "Yukon"});
            
            // Entries are the exact strings sent as Country. The code compares them literally to
            // "United States" and "Canada", so those two entries must keep that exact spelling.
            companyCountryCombo.Items.AddRange(new object[] {
                "Afghanistan", 
                "Albania", 
                "Algeria", 
                "Andorra", 
                "Angola", 
                "Antigua and Barbuda", 
                "Argentina", 
                "Armenia", 
                "Australia", 
                "Austria", 
                "Azerbaijan", 
                "Bahamas, The", 
                "Bahrain", 
                "Bangladesh", 
                "Barbados", 
                "Belarus", 
                "Belgium", 
                "Belize", 
                "Benin", 
                "Bhutan", 
                "Boliva", 
                "Bosnia and Herzegovina", 
                "Botswana", 
                "Brazil", 
                "Brunei", 
                "Bulgaria", 
                "Burkina Faso", 
                "Burma (Myanmar)", 
                "Burundi", 
                "Cambodia", 
                "Cameroon", 
                "Canada", 
                "Cape Verde", 
                "Central African Republic", 
                "Chad", 
                "Chile", 
                "China", 
                "Colombia", 
                "Comoros", 
                "Congo", 
                "Congo (DRC)", 
                "Costa Rica", 
                "Côte d'Ivoire", 
                "Croatia", 
                "Cuba", 
                "Cyprus", 
                "Czech Republic", 
                "Denmark", 
                "Djibouti", 
                "Dominica", 
                "Dominican Republic", 
                "East Timor", 
                "Ecuador", 
                "Egypt", 
                "El Salvador", 
                "England", 
                "Equatorial Guinea", 
                "Eritrea", 
                "Estonia", 
                "Ethiopia", 
                "Fiji", 
                "Finland", 
                "France", 
                "Gabon", 
                "Gambia", 
                "Georgia", 
                "Germany", 
                "Ghana", 
                "Greece", 
                "Grenada", 
                "Guatemala", 
                "Guinea", 
                "Guinea-Bissau", 
                "Guyana", 
                "Haiti", 
                "Honduras", 
                "Hungary", 
                "Iceland", 
                "India", 
                "Indonesia", 
                "Iran", 
                "Iraq", 
                "Ireland", 
                "Israel", 
                "Italy", 
                "Jamaica", 
                "Japan", 
                "Jordan", 
                "Kazakhstan", 
                "Kenya", 
                "Kiribati", 
                "Kuwait", 
                "Kyrgyzstan", 
                "Laos", 
                "Latvia", 
                "Lebanon", 
                "Liberia", 
                "Libya", 
                "Lithuania", 
                "Luxembourg", 
                "Macedonia", 
                "Madagascar", 
                "Malawi", 
                "Malaysia", 
                "Maldives", 
                "Mali", 
                "Malta", 
                "Marshall Islands", 
                "Mauritania", 
                "Mexico", 
                "Micronesia", 
                "Moldova", 
                "Monaco", 
                "Mongolia", 
                "Morocco", 
                "Mozambique", 
                "Namibia", 
                "Nauru", 
                "Nepal", 
                "Netherlands, The", 
                "New Zealand", 
                "Nicaragua", 
                "Niger", 
                "Nigeria", 
                "North Korea", 
                "Northern Ireland", 
                "Norway", 
                "Oman", 
                "Pakistan", 
                "Palau", 
                "Palestinian State", 
                "Panama", 
                "Papua New Guinea", 
                "Paraguay", 
                "Peru", 
                "Phillipines, The", 
                "Poland", 
                "Portugal", 
                "Qatar", 
                "Romania", 
                "Russia", 
                "Rwanda", 
                "St. Kitts and Nevis", 
                "St. Lucia", 
                "St. Vincent and The Grenadines", 
                "Samoa", 
                "San Marino", 
                "São Tomé and Príncipe", 
                "Saudi Arabia", 
                "Scotland", 
                "Senegal", 
                "Serbia and Montenegro", 
                "Seychelles", 
                "Sierre Leone", 
                "Singapore", 
                "Slovakia", 
                "Slovenia", 
                "Solomon Islands", 
                "Somolia", 
                "South Africa", 
                "South Korea", 
                "Spain", 
                "Sri Lanka", 
                "Sudan", 
                "Suriname", 
                "Swaziland", 
                "Sweden", 
                "Switzerland", 
                "Syria", 
                "Taiwan", 
                "Tajikistan", 
                "Tanzania", 
                "Thailand", 
                "Togo", 
                "Tonga", 
                "Trinidad and Tobago", 
                "Tunisia", 
                "Turkey", 
                "Turkmenistan", 
                "Tuvalu", 
                "Uganda", 
                "Ukraine", 
                "United Arab Emirates", 
                "United States", 
                "Uruguay", 
                "Uzbekistan", 
                "Vanuatu", 
                "Vatican City", 
                "Venezuela", 
                "Vietnam", 
                "Wales", 
                "Yemen", 
                "Yugoslavia", 
                "Zaire", 
                "Zambia", 
                "Zimbabwe"});

            // Create the list of registration panels.
            _panelList = new ArrayList(3);
            // Adding order sets the page order, so inserting a new page means adding it here and
            // raising the limit of 2 in nextButton_Click.
            _panelList.Add(companyInfoPanel);
            _panelList.Add(contactInfoPanel);
            _panelList.Add(companyProfilePanel);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The managed child objects are released only when called from Dispose(), not from the
			// finalizer.
			if( disposing )
			{
				// Stays null in this form because the designer created no components that need the
				// container.
				if(components != null)
				{
					// Releases components held by the container before the base form disposes its
					// controls.
					components.Dispose();
				}
			}
			// Always called, so the base form's own cleanup runs on both paths.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RegistrationCollectData));
            this.nextButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.bannerPicture = new System.Windows.Forms.PictureBox();
            this.prevButton = new System.Windows.Forms.Button();
            this.companyInfoPanel = new System.Windows.Forms.Panel();
            this.companyStateText = new System.Windows.Forms.TextBox();
            this.companyAddressText = new System.Windows.Forms.TextBox();
            this.companyAddressLabel = new System.Windows.Forms.Label();
            this.companyCountryCombo = new System.Windows.Forms.ComboBox();
            this.companyFaxText = new System.Windows.Forms.TextBox();
            this.companyFaxLabel = new System.Windows.Forms.Label();
            this.companyPhoneText = new System.Windows.Forms.TextBox();
            this.companyPhoneLabel = new System.Windows.Forms.Label();
            this.companyCountryLabel = new System.Windows.Forms.Label();
            this.companyZipText = new System.Windows.Forms.TextBox();
            this.companyZipLabel = new System.Windows.Forms.Label();
            this.companyStateCombo = new System.Windows.Forms.ComboBox();
            this.companyStateLabel = new System.Windows.Forms.Label();
            this.companyCityText = new System.Windows.Forms.TextBox();
            this.companyCityLabel = new System.Windows.Forms.Label();
            this.companyNameText = new System.Windows.Forms.TextBox();
            this.companyNameLabel = new System.Windows.Forms.Label();
            this.companyInformationLabel = new System.Windows.Forms.Label();
            this.contactInfoPanel = new System.Windows.Forms.Panel();
            this.contactEmailText = new System.Windows.Forms.TextBox();
            this.contactPhoneText = new System.Windows.Forms.TextBox();
            this.contactEmailLabel = new System.Windows.Forms.Label();
            this.contactPhoneLabel = new System.Windows.Forms.Label();
            this.contactLastNameText = new System.Windows.Forms.TextBox();
            this.contactLastNameLabel = new System.Windows.Forms.Label();
            this.contactFirstNameText = new System.Windows.Forms.TextBox();
            this.contactFirstNameLabel = new System.Windows.Forms.Label();
            this.contactInformationLabel = new System.Windows.Forms.Label();
            this.companyProfilePanel = new System.Windows.Forms.Panel();
            this.partnerEmailCheck = new System.Windows.Forms.CheckBox();
            this.partnerPhoneCheck = new System.Windows.Forms.CheckBox();
            this.partnerAddressCheck = new System.Windows.Forms.CheckBox();
            this.partnerContactLabel = new System.Windows.Forms.Label();
            this.microsoftEmailCheck = new System.Windows.Forms.CheckBox();
            this.microsoftPhoneCheck = new System.Windows.Forms.CheckBox();
            this.microsoftAddressCheck = new System.Windows.Forms.CheckBox();
            this.microsoftContactLabel = new System.Windows.Forms.Label();
            this.profileIndustryCombo = new System.Windows.Forms.ComboBox();
            this.profileIndustryLabel = new System.Windows.Forms.Label();
            this.profileRevenueCombo = new System.Windows.Forms.ComboBox();
            this.profileRevenueLabel = new System.Windows.Forms.Label();
            this.profileEmployeeCombo = new System.Windows.Forms.ComboBox();
            this.profileEmployeeLabel = new System.Windows.Forms.Label();
            this.companyProfileLabel = new System.Windows.Forms.Label();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.msftLink = new System.Windows.Forms.LinkLabel();
            this.garlavexLink = new System.Windows.Forms.LinkLabel();
            this.companyInfoPanel.SuspendLayout();
            this.contactInfoPanel.SuspendLayout();
            this.companyProfilePanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Enabled = false;
            this.nextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.nextButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.nextButton.Location = new System.Drawing.Point(474, 16);
            this.nextButton.Name = "nextButton";
            this.nextButton.TabIndex = 0;
            this.nextButton.Text = "&Next";
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(314, 16);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            // 
            // bannerPicture
            // 
            this.bannerPicture.BackColor = System.Drawing.SystemColors.Window;
            this.bannerPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.bannerPicture.Cursor = System.Windows.Forms.Cursors.Hand;
            this.bannerPicture.Dock = System.Windows.Forms.DockStyle.Top;
            this.bannerPicture.Image = ((System.Drawing.Image)(resources.GetObject("bannerPicture.Image")));
            this.bannerPicture.Location = new System.Drawing.Point(0, 0);
            this.bannerPicture.Name = "bannerPicture";
            this.bannerPicture.Size = new System.Drawing.Size(594, 72);
            this.bannerPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.bannerPicture.TabIndex = 0;
            this.bannerPicture.TabStop = false;
            this.bannerPicture.Click += new System.EventHandler(this.bannerPicture_Click);
            // 
            // prevButton
            // 
            this.prevButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.prevButton.CausesValidation = false;
            this.prevButton.Enabled = false;
            this.prevButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.prevButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.prevButton.Location = new System.Drawing.Point(394, 16);
            this.prevButton.Name = "prevButton";
            this.prevButton.TabIndex = 7;
            this.prevButton.Text = "&Previous";
            this.prevButton.Click += new System.EventHandler(this.prevButton_Click);
            // 
            // companyInfoPanel
            // 
            this.companyInfoPanel.Controls.Add(this.companyStateText);
            this.companyInfoPanel.Controls.Add(this.companyAddressText);
            this.companyInfoPanel.Controls.Add(this.companyAddressLabel);
            this.companyInfoPanel.Controls.Add(this.companyCountryCombo);
            this.companyInfoPanel.Controls.Add(this.companyFaxText);
            this.companyInfoPanel.Controls.Add(this.companyFaxLabel);
            this.companyInfoPanel.Controls.Add(this.companyPhoneText);
            this.companyInfoPanel.Controls.Add(this.companyPhoneLabel);
            this.companyInfoPanel.Controls.Add(this.companyCountryLabel);
            this.companyInfoPanel.Controls.Add(this.companyZipText);
            this.companyInfoPanel.Controls.Add(this.companyZipLabel);
            this.companyInfoPanel.Controls.Add(this.companyStateCombo);
            this.companyInfoPanel.Controls.Add(this.companyStateLabel);
            this.companyInfoPanel.Controls.Add(this.companyCityText);
            this.companyInfoPanel.Controls.Add(this.companyCityLabel);
            this.companyInfoPanel.Controls.Add(this.companyNameText);
            this.companyInfoPanel.Controls.Add(this.companyNameLabel);
            this.companyInfoPanel.Controls.Add(this.companyInformationLabel);
            this.companyInfoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.companyInfoPanel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.companyInfoPanel.Location = new System.Drawing.Point(0, 72);
            this.companyInfoPanel.Name = "companyInfoPanel";
            this.companyInfoPanel.Size = new System.Drawing.Size(594, 332);
            this.companyInfoPanel.TabIndex = 1;
            this.companyInfoPanel.VisibleChanged += new System.EventHandler(this.companyInfoPanel_VisibleChanged);
            // 
            // companyStateText
            // 
            this.companyStateText.Location = new System.Drawing.Point(144, 160);
            this.companyStateText.Name = "companyStateText";
            this.companyStateText.Size = new System.Drawing.Size(256, 23);
            this.companyStateText.TabIndex = 9;
            this.companyStateText.Text = "";
            this.companyStateText.Visible = false;
            this.companyStateText.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            this.companyStateText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyAddressText
            // 
            this.companyAddressText.Location = new System.Drawing.Point(144, 72);
            this.companyAddressText.Multiline = true;
            this.companyAddressText.Name = "companyAddressText";
            this.companyAddressText.Size = new System.Drawing.Size(256, 48);
            this.companyAddressText.TabIndex = 4;
            this.companyAddressText.Text = "";
            this.companyAddressText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyAddressLabel
            // 
            this.companyAddressLabel.Location = new System.Drawing.Point(40, 80);
            this.companyAddressLabel.Name = "companyAddressLabel";
            this.companyAddressLabel.TabIndex = 3;
            this.companyAddressLabel.Text = "Address:";
            // 
            // companyCountryCombo
            // 
            this.companyCountryCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.companyCountryCombo.Location = new System.Drawing.Point(144, 224);
            this.companyCountryCombo.Name = "companyCountryCombo";
            this.companyCountryCombo.Size = new System.Drawing.Size(256, 24);
            this.companyCountryCombo.TabIndex = 13;
            this.companyCountryCombo.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            this.companyCountryCombo.SelectedIndexChanged += new System.EventHandler(this.companyCountryCombo_SelectedIndexChanged);
            // 
            // companyFaxText
            // 
            this.companyFaxText.Location = new System.Drawing.Point(144, 288);
            this.companyFaxText.Name = "companyFaxText";
            this.companyFaxText.Size = new System.Drawing.Size(256, 23);
            this.companyFaxText.TabIndex = 17;
            this.companyFaxText.Text = "";
            this.companyFaxText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyFaxLabel
            // 
            this.companyFaxLabel.Location = new System.Drawing.Point(40, 296);
            this.companyFaxLabel.Name = "companyFaxLabel";
            this.companyFaxLabel.TabIndex = 16;
            this.companyFaxLabel.Text = "Fax:";
            // 
            // companyPhoneText
            // 
            this.companyPhoneText.Location = new System.Drawing.Point(144, 256);
            this.companyPhoneText.Name = "companyPhoneText";
            this.companyPhoneText.Size = new System.Drawing.Size(256, 23);
            this.companyPhoneText.TabIndex = 15;
            this.companyPhoneText.Text = "";
            this.companyPhoneText.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            this.companyPhoneText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyPhoneLabel
            // 
            this.companyPhoneLabel.Location = new System.Drawing.Point(40, 264);
            this.companyPhoneLabel.Name = "companyPhoneLabel";
            this.companyPhoneLabel.TabIndex = 14;
            this.companyPhoneLabel.Text = "Phone:";
            // 
            // companyCountryLabel
            // 
            this.companyCountryLabel.Location = new System.Drawing.Point(40, 232);
            this.companyCountryLabel.Name = "companyCountryLabel";
            this.companyCountryLabel.TabIndex = 12;
            this.companyCountryLabel.Text = "Country:";
            // 
            // companyZipText
            // 
            this.companyZipText.Location = new System.Drawing.Point(144, 192);
            this.companyZipText.Name = "companyZipText";
            this.companyZipText.Size = new System.Drawing.Size(256, 23);
            this.companyZipText.TabIndex = 11;
            this.companyZipText.Text = "";
            this.companyZipText.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            this.companyZipText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyZipLabel
            // 
            this.companyZipLabel.Location = new System.Drawing.Point(40, 200);
            this.companyZipLabel.Name = "companyZipLabel";
            this.companyZipLabel.TabIndex = 10;
            this.companyZipLabel.Text = "Zip Code:";
            // 
            // companyStateCombo
            // 
            this.companyStateCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.companyStateCombo.Location = new System.Drawing.Point(144, 160);
            this.companyStateCombo.Name = "companyStateCombo";
            this.companyStateCombo.Size = new System.Drawing.Size(256, 24);
            this.companyStateCombo.TabIndex = 8;
            this.companyStateCombo.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            // 
            // companyStateLabel
            // 
            this.companyStateLabel.Location = new System.Drawing.Point(40, 168);
            this.companyStateLabel.Name = "companyStateLabel";
            this.companyStateLabel.TabIndex = 7;
            this.companyStateLabel.Text = "State/Province:";
            // 
            // companyCityText
            // 
            this.companyCityText.Location = new System.Drawing.Point(144, 128);
            this.companyCityText.Name = "companyCityText";
            this.companyCityText.Size = new System.Drawing.Size(256, 23);
            this.companyCityText.TabIndex = 6;
            this.companyCityText.Text = "";
            this.companyCityText.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            this.companyCityText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyCityLabel
            // 
            this.companyCityLabel.Location = new System.Drawing.Point(40, 136);
            this.companyCityLabel.Name = "companyCityLabel";
            this.companyCityLabel.TabIndex = 5;
            this.companyCityLabel.Text = "City:";
            // 
            // companyNameText
            // 
            this.companyNameText.Location = new System.Drawing.Point(144, 40);
            this.companyNameText.Name = "companyNameText";
            this.companyNameText.Size = new System.Drawing.Size(256, 23);
            this.companyNameText.TabIndex = 2;
            this.companyNameText.Text = "";
            this.companyNameText.TextChanged += new System.EventHandler(this.companyInfoControl_Changed);
            this.companyNameText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // companyNameLabel
            // 
            this.companyNameLabel.Location = new System.Drawing.Point(40, 48);
            this.companyNameLabel.Name = "companyNameLabel";
            this.companyNameLabel.TabIndex = 1;
            this.companyNameLabel.Text = "Name:";
            // 
            // companyInformationLabel
            // 
            this.companyInformationLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.companyInformationLabel.Location = new System.Drawing.Point(16, 8);
            this.companyInformationLabel.Name = "companyInformationLabel";
            this.companyInformationLabel.Size = new System.Drawing.Size(232, 23);
            this.companyInformationLabel.TabIndex = 0;
            this.companyInformationLabel.Text = "Company Information";
            // 
            // contactInfoPanel
            // 
            this.contactInfoPanel.Controls.Add(this.contactEmailText);
            this.contactInfoPanel.Controls.Add(this.contactPhoneText);
            this.contactInfoPanel.Controls.Add(this.contactEmailLabel);
            this.contactInfoPanel.Controls.Add(this.contactPhoneLabel);
            this.contactInfoPanel.Controls.Add(this.contactLastNameText);
            this.contactInfoPanel.Controls.Add(this.contactLastNameLabel);
            this.contactInfoPanel.Controls.Add(this.contactFirstNameText);
            this.contactInfoPanel.Controls.Add(this.contactFirstNameLabel);
            this.contactInfoPanel.Controls.Add(this.contactInformationLabel);
            this.contactInfoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contactInfoPanel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.contactInfoPanel.Location = new System.Drawing.Point(0, 72);
            this.contactInfoPanel.Name = "contactInfoPanel";
            this.contactInfoPanel.Size = new System.Drawing.Size(594, 332);
            this.contactInfoPanel.TabIndex = 2;
            this.contactInfoPanel.Visible = false;
            this.contactInfoPanel.VisibleChanged += new System.EventHandler(this.contactInfoPanel_VisibleChanged);
            // 
            // contactEmailText
            // 
            this.contactEmailText.Location = new System.Drawing.Point(144, 152);
            this.contactEmailText.Name = "contactEmailText";
            this.contactEmailText.Size = new System.Drawing.Size(256, 23);
            this.contactEmailText.TabIndex = 8;
            this.contactEmailText.Text = "";
            this.contactEmailText.TextChanged += new System.EventHandler(this.contactInfoControl_Changed);
            this.contactEmailText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // contactPhoneText
            // 
            this.contactPhoneText.Location = new System.Drawing.Point(144, 120);
            this.contactPhoneText.Name = "contactPhoneText";
            this.contactPhoneText.Size = new System.Drawing.Size(256, 23);
            this.contactPhoneText.TabIndex = 6;
            this.contactPhoneText.Text = "";
            this.contactPhoneText.TextChanged += new System.EventHandler(this.contactInfoControl_Changed);
            this.contactPhoneText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // contactEmailLabel
            // 
            this.contactEmailLabel.Location = new System.Drawing.Point(40, 160);
            this.contactEmailLabel.Name = "contactEmailLabel";
            this.contactEmailLabel.TabIndex = 7;
            this.contactEmailLabel.Text = "Email Address:";
            // 
            // contactPhoneLabel
            // 
            this.contactPhoneLabel.Location = new System.Drawing.Point(40, 128);
            this.contactPhoneLabel.Name = "contactPhoneLabel";
            this.contactPhoneLabel.TabIndex = 5;
            this.contactPhoneLabel.Text = "Phone:";
            // 
            // contactLastNameText
            // 
            this.contactLastNameText.Location = new System.Drawing.Point(144, 88);
            this.contactLastNameText.Name = "contactLastNameText";
            this.contactLastNameText.Size = new System.Drawing.Size(256, 23);
            this.contactLastNameText.TabIndex = 4;
            this.contactLastNameText.Text = "";
            this.contactLastNameText.TextChanged += new System.EventHandler(this.contactInfoControl_Changed);
            this.contactLastNameText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // contactLastNameLabel
            // 
            this.contactLastNameLabel.Location = new System.Drawing.Point(40, 96);
            this.contactLastNameLabel.Name = "contactLastNameLabel";
            this.contactLastNameLabel.TabIndex = 3;
            this.contactLastNameLabel.Text = "Last Name:";
            // 
            // contactFirstNameText
            // 
            this.contactFirstNameText.Location = new System.Drawing.Point(144, 56);
            this.contactFirstNameText.Name = "contactFirstNameText";
            this.contactFirstNameText.Size = new System.Drawing.Size(256, 23);
            this.contactFirstNameText.TabIndex = 2;
            this.contactFirstNameText.Text = "";
            this.contactFirstNameText.TextChanged += new System.EventHandler(this.contactInfoControl_Changed);
            this.contactFirstNameText.Enter += new System.EventHandler(this.Text_Enter);
            // 
            // contactFirstNameLabel
            // 
            this.contactFirstNameLabel.Location = new System.Drawing.Point(40, 64);
            this.contactFirstNameLabel.Name = "contactFirstNameLabel";
            this.contactFirstNameLabel.TabIndex = 1;
            this.contactFirstNameLabel.Text = "First Name:";
            // 
            // contactInformationLabel
            // 
            this.contactInformationLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.contactInformationLabel.Location = new System.Drawing.Point(16, 24);
            this.contactInformationLabel.Name = "contactInformationLabel";
            this.contactInformationLabel.Size = new System.Drawing.Size(232, 23);
            this.contactInformationLabel.TabIndex = 0;
            this.contactInformationLabel.Text = "Contact Information";
            // 
            // companyProfilePanel
            // 
            this.companyProfilePanel.Controls.Add(this.partnerEmailCheck);
            this.companyProfilePanel.Controls.Add(this.partnerPhoneCheck);
            this.companyProfilePanel.Controls.Add(this.partnerAddressCheck);
            this.companyProfilePanel.Controls.Add(this.partnerContactLabel);
            this.companyProfilePanel.Controls.Add(this.microsoftEmailCheck);
            this.companyProfilePanel.Controls.Add(this.microsoftPhoneCheck);
            this.companyProfilePanel.Controls.Add(this.microsoftAddressCheck);
            this.companyProfilePanel.Controls.Add(this.microsoftContactLabel);
            this.companyProfilePanel.Controls.Add(this.profileIndustryCombo);
            this.companyProfilePanel.Controls.Add(this.profileIndustryLabel);
            this.companyProfilePanel.Controls.Add(this.profileRevenueCombo);
            this.companyProfilePanel.Controls.Add(this.profileRevenueLabel);
            this.companyProfilePanel.Controls.Add(this.profileEmployeeCombo);
            this.companyProfilePanel.Controls.Add(this.profileEmployeeLabel);
            this.companyProfilePanel.Controls.Add(this.companyProfileLabel);
            this.companyProfilePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.companyProfilePanel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.companyProfilePanel.Location = new System.Drawing.Point(0, 72);
            this.companyProfilePanel.Name = "companyProfilePanel";
            this.companyProfilePanel.Size = new System.Drawing.Size(594, 332);
            this.companyProfilePanel.TabIndex = 3;
            this.companyProfilePanel.Visible = false;
            this.companyProfilePanel.VisibleChanged += new System.EventHandler(this.companyProfilePanel_VisibleChanged);
            // 
            // partnerEmailCheck
            // 
            this.partnerEmailCheck.Checked = true;
            this.partnerEmailCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.partnerEmailCheck.Location = new System.Drawing.Point(352, 256);
            this.partnerEmailCheck.Name = "partnerEmailCheck";
            this.partnerEmailCheck.TabIndex = 14;
            this.partnerEmailCheck.Text = "E-Mail";
            // 
            // partnerPhoneCheck
            // 
            this.partnerPhoneCheck.Location = new System.Drawing.Point(208, 256);
            this.partnerPhoneCheck.Name = "partnerPhoneCheck";
            this.partnerPhoneCheck.Size = new System.Drawing.Size(144, 24);
            this.partnerPhoneCheck.TabIndex = 13;
            this.partnerPhoneCheck.Text = "Business Phone";
            // 
            // partnerAddressCheck
            // 
            this.partnerAddressCheck.Location = new System.Drawing.Point(48, 256);
            this.partnerAddressCheck.Name = "partnerAddressCheck";
            this.partnerAddressCheck.Size = new System.Drawing.Size(152, 24);
            this.partnerAddressCheck.TabIndex = 12;
            this.partnerAddressCheck.Text = "Business Address";
            // 
            // partnerContactLabel
            // 
            this.partnerContactLabel.Location = new System.Drawing.Point(40, 232);
            this.partnerContactLabel.Name = "partnerContactLabel";
            this.partnerContactLabel.Size = new System.Drawing.Size(504, 23);
            this.partnerContactLabel.TabIndex = 11;
            this.partnerContactLabel.Text = "Yes, GARLAVEX Solutions partners can contact me with product offers and information by:" +
                "";
            // 
            // microsoftEmailCheck
            // 
            this.microsoftEmailCheck.Checked = true;
            this.microsoftEmailCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.microsoftEmailCheck.Location = new System.Drawing.Point(352, 192);
            this.microsoftEmailCheck.Name = "microsoftEmailCheck";
            this.microsoftEmailCheck.TabIndex = 10;
            this.microsoftEmailCheck.Text = "E-Mail";
            // 
            // microsoftPhoneCheck
            // 
            this.microsoftPhoneCheck.Location = new System.Drawing.Point(208, 192);
            this.microsoftPhoneCheck.Name = "microsoftPhoneCheck";
            this.microsoftPhoneCheck.Size = new System.Drawing.Size(144, 24);
            this.microsoftPhoneCheck.TabIndex = 9;
            this.microsoftPhoneCheck.Text = "Business Phone";
            // 
            // microsoftAddressCheck
            // 
            this.microsoftAddressCheck.Location = new System.Drawing.Point(48, 192);
            this.microsoftAddressCheck.Name = "microsoftAddressCheck";
            this.microsoftAddressCheck.Size = new System.Drawing.Size(152, 24);
            this.microsoftAddressCheck.TabIndex = 8;
            this.microsoftAddressCheck.Text = "Business Address";
            // 
            // microsoftContactLabel
            // 
            this.microsoftContactLabel.Location = new System.Drawing.Point(40, 168);
            this.microsoftContactLabel.Name = "microsoftContactLabel";
            this.microsoftContactLabel.Size = new System.Drawing.Size(488, 23);
            this.microsoftContactLabel.TabIndex = 7;
            this.microsoftContactLabel.Text = "Yes, contact me with information about GARLAVEX Solutions products and offers by:";
            // 
            // profileIndustryCombo
            // 
            this.profileIndustryCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileIndustryCombo.Location = new System.Drawing.Point(192, 120);
            this.profileIndustryCombo.Name = "profileIndustryCombo";
            this.profileIndustryCombo.Size = new System.Drawing.Size(256, 24);
            this.profileIndustryCombo.TabIndex = 6;
            // 
            // profileIndustryLabel
            // 
            this.profileIndustryLabel.Location = new System.Drawing.Point(40, 128);
            this.profileIndustryLabel.Name = "profileIndustryLabel";
            this.profileIndustryLabel.TabIndex = 5;
            this.profileIndustryLabel.Text = "Industry:";
            // 
            // profileRevenueCombo
            // 
            this.profileRevenueCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileRevenueCombo.Items.AddRange(new object[] {
                                                                      "Up to $250,000",
                                                                      "$250,000 - $1,000,000",
                                                                      "$1,000,000 - $5,000,000",
                                                                      "$5,000,000 - $100,000,000",
                                                                      "$100,000,000 +",
                                                                      "No Answer"});
            this.profileRevenueCombo.Location = new System.Drawing.Point(192, 88);
            this.profileRevenueCombo.Name = "profileRevenueCombo";
            this.profileRevenueCombo.Size = new System.Drawing.Size(256, 24);
            this.profileRevenueCombo.TabIndex = 4;
            // 
            // profileRevenueLabel
            // 
            this.profileRevenueLabel.Location = new System.Drawing.Point(40, 96);
            this.profileRevenueLabel.Name = "profileRevenueLabel";
            this.profileRevenueLabel.Size = new System.Drawing.Size(136, 23);
            this.profileRevenueLabel.TabIndex = 3;
            this.profileRevenueLabel.Text = "Annual Revenue:";
            // 
            // profileEmployeeCombo
            // 
            this.profileEmployeeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileEmployeeCombo.Items.AddRange(new object[] {
                                                                      "0-5",
                                                                      "6-25",
                                                                      "26-100",
                                                                      "100+",
                                                                      "No Answer"});
            this.profileEmployeeCombo.Location = new System.Drawing.Point(192, 56);
            this.profileEmployeeCombo.Name = "profileEmployeeCombo";
            this.profileEmployeeCombo.Size = new System.Drawing.Size(256, 24);
            this.profileEmployeeCombo.TabIndex = 2;
            // 
            // profileEmployeeLabel
            // 
            this.profileEmployeeLabel.Location = new System.Drawing.Point(40, 64);
            this.profileEmployeeLabel.Name = "profileEmployeeLabel";
            this.profileEmployeeLabel.Size = new System.Drawing.Size(152, 23);
            this.profileEmployeeLabel.TabIndex = 1;
            this.profileEmployeeLabel.Text = "Number of Employees:";
            // 
            // companyProfileLabel
            // 
            this.companyProfileLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.companyProfileLabel.Location = new System.Drawing.Point(16, 24);
            this.companyProfileLabel.Name = "companyProfileLabel";
            this.companyProfileLabel.Size = new System.Drawing.Size(232, 23);
            this.companyProfileLabel.TabIndex = 0;
            this.companyProfileLabel.Text = "Company Profile";
            // 
            // buttonPanel
            // 
            this.buttonPanel.CausesValidation = false;
            this.buttonPanel.Controls.Add(this.msftLink);
            this.buttonPanel.Controls.Add(this.garlavexLink);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.prevButton);
            this.buttonPanel.Controls.Add(this.nextButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(0, 404);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(594, 64);
            this.buttonPanel.TabIndex = 4;
            // 
            // msftLink
            // 
            this.msftLink.CausesValidation = false;
            this.msftLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.msftLink.Location = new System.Drawing.Point(32, 32);
            this.msftLink.Name = "msftLink";
            this.msftLink.Size = new System.Drawing.Size(112, 16);
            this.msftLink.TabIndex = 5;
            this.msftLink.TabStop = true;
            this.msftLink.Text = "www.microsoft.com";
            this.msftLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.msftLink_LinkClicked);
            // 
            // garlavexLink
            // 
            this.garlavexLink.CausesValidation = false;
            this.garlavexLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.garlavexLink.Location = new System.Drawing.Point(32, 8);
            this.garlavexLink.Name = "garlavexLink";
            this.garlavexLink.Size = new System.Drawing.Size(100, 16);
            this.garlavexLink.TabIndex = 6;
            this.garlavexLink.TabStop = true;
            this.garlavexLink.Text = "www.pos-connector.example";
            this.garlavexLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.garlavexLink_LinkClicked);
            // 
            // RegistrationCollectData
            // 
            this.AcceptButton = this.nextButton;
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(594, 468);
            this.Controls.Add(this.companyProfilePanel);
            this.Controls.Add(this.companyInfoPanel);
            this.Controls.Add(this.contactInfoPanel);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.bannerPicture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistrationCollectData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Point of Sale Connector for Small Business Accounting Registration";
            this.Load += new System.EventHandler(this.RegistrationCollectData_Load);
            this.companyInfoPanel.ResumeLayout(false);
            this.contactInfoPanel.ResumeLayout(false);
            this.companyProfilePanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Handing a URL to Process.Start opens it through the shell in the default browser.
        /// </summary>
        private void msftLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Launch the browser.
            System.Diagnostics.Process.Start("http://www.microsoft.com");
        }

        /// <summary>
        /// Same as the other link handler, only the address differs.
        /// </summary>
        private void garlavexLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Launch the browser.
            System.Diagnostics.Process.Start("http://www.pos-connector.example");
        }

        /// <summary>
        /// Goes back one page. The Previous button is disabled on page 0, so _panelIndex is at
        /// least 1 whenever this runs.
        /// </summary>
        private void prevButton_Click(object sender, System.EventArgs e)
        {
            // Suspend the layout for now.
            SuspendLayout();

            // Display the previous panel.
            ((Panel)_panelList[_panelIndex--]).Visible = false;
            ((Panel)_panelList[_panelIndex]).Visible = true;

            // Example: on page 1 the post-decrement hides panel 1, _panelIndex becomes 0, panel 0
            // is shown and Previous is turned off. Showing companyInfoPanel also re-runs its field
            // check, which resets Next.
            if (_panelIndex == 0)
            {
                // Prevents the index from going below 0 on another click.
                prevButton.Enabled = false;
            }

            // Resume the layout.
            ResumeLayout();
        }

        /// <summary>
        /// On pages 0 and 1 this advances a page. On page 2 it sends the registration; success
        /// closes the dialog with Yes, failure with Cancel.
        /// </summary>
        private void nextButton_Click(object sender, System.EventArgs e)
        {
            // Check if we've already gone through all the panels.
            if (_panelIndex < 2)
            {
                // Suspend the layout for now.
                SuspendLayout();

                // After any advance there is at least one page behind, so Previous can be turned
                // on without checking.
                prevButton.Enabled = true;

                // Display the next panel.
                ((Panel)_panelList[_panelIndex++]).Visible = false;
                ((Panel)_panelList[_panelIndex]).Visible = true;

                // Resume the layout.
                ResumeLayout();
            }
            else
            {
                // Register this copy.
                com.beldavex.CRegConnector reg = new GARLAVEX.SBA.POSConnect.com.beldavex.CRegConnector();

                // Company information.
                reg.Company = companyNameText.Text;
                // Lines is empty when the box holds no text, so Address1 and Address2 are left
                // unset.
                if (companyAddressText.Lines.Length > 0)
                {
                    // Only the first two lines of the multi-line box are sent. A third or later
                    // line is dropped.
                    string line = companyAddressText.Lines.GetValue(0) as string;
                    // The as-cast yields null if the element is not a string, which skips the
                    // assignment.
                    if (line != null)
                    {
                        // Address1 gets the first line of the box.
                        reg.Address1 = line;
                    }
                    // Checked separately because a one-line address has no second element.
                    if (companyAddressText.Lines.Length > 1)
                    {
                        // Reads the second line, which goes to Address2.
                        line = companyAddressText.Lines.GetValue(1) as string;
                        // Same null guard as the first line.
                        if (line != null)
                        {
                            // Address2 is left unset when there is only one line.
                            reg.Address2 = line;
                        }
                    }
                }
                // Required by companyInfoControl_Changed, so it is non-empty by the time page 2 is
                // reached.
                reg.City = companyCityText.Text;
                // The state list serves the United States and Canada; other countries type their
                // state in the free-text box.
                reg.State = (companyCountryCombo.Text == "United States" || companyCountryCombo.Text == "Canada") ? companyStateCombo.Text : companyStateText.Text;
                // Also required on page 0, along with the phone and name.
                reg.Zip = companyZipText.Text;
                // The selected list text, sent as shown.
                reg.Country = companyCountryCombo.Text;
                // Phone1 carries the company phone, and Phone2 further down carries the contact's
                // phone.
                reg.Phone1 = companyPhoneText.Text;
                // Fax is optional; the page 0 check does not look at it, so it may be empty.
                reg.Fax = companyFaxText.Text;

                // Contact information.
                reg.FirstName = contactFirstNameText.Text;
                // The four contact fields are all required by contactInfoControl_Changed before
                // the user can leave page 1.
                reg.LastName = contactLastNameText.Text;
                // Sent as typed; only its length is checked.
                reg.Email = contactEmailText.Text;
                // The contact's own phone, separate from the company phone in Phone1.
                reg.Phone2 = contactPhoneText.Text;

                // Profile information.
                reg.NumEmployees = profileEmployeeCombo.Text;
                // Profile combos have no required check and may be unselected, in which case their
                // Text is empty.
                reg.YearlyRevenue = profileRevenueCombo.Text;
                // The industry list is filled in the constructor, so any value sent is one of
                // those strings or empty.
                reg.Industry = profileIndustryCombo.Text;

                // Registration information.
                reg.ContactInfo = "";
                // Builds a comma-separated list of the checked boxes in a fixed order. With the
                // designer defaults (both E-Mail boxes checked) the result is
                // "Microsoft.Email,Partners.Email".
                AddContactInfo(ref reg.ContactInfo, this.microsoftAddressCheck, "Microsoft.Address,");
                // Each token except the last ends in a comma, so adjacent checked boxes join
                // without extra separators.
                AddContactInfo(ref reg.ContactInfo, this.microsoftPhoneCheck, "Microsoft.Phone,");
                // Checked by default in the designer.
                AddContactInfo(ref reg.ContactInfo, this.microsoftEmailCheck, "Microsoft.Email,");
                // The partner tokens follow the three Microsoft ones in the string.
                AddContactInfo(ref reg.ContactInfo, this.partnerAddressCheck, "Partners.Address,");
                // Adds its token only when partnerPhoneCheck is checked.
                AddContactInfo(ref reg.ContactInfo, this.partnerPhoneCheck, "Partners.Phone,");
                // The last token has no comma. When partnerEmailCheck is checked the string needs
                // no trimming.
                AddContactInfo(ref reg.ContactInfo, this.partnerEmailCheck, "Partners.Email");
                // Example: only the two Address boxes checked gives
                // "Microsoft.Address,Partners.Address," and one trailing comma is removed. The
                // length test keeps Substring from running on an empty string when no box is
                // checked.
                if (reg.ContactInfo.Length > 0 && reg.ContactInfo.Substring(reg.ContactInfo.Length - 1, 1) == ",")
                {
                    // Removes exactly one character, the trailing comma.
                    reg.ContactInfo = reg.ContactInfo.Substring(0, reg.ContactInfo.Length - 1);
                }

                // SBA version.
                reg.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // Now update the registration with the web service.
                com.beldavex.Services svc = new GARLAVEX.SBA.POSConnect.com.beldavex.Services();

                // Attempt to connect; a service that can't be reached or times out fails the same
                // way as a refused registration.
                bool registered = false;
                // The call runs on the UI thread, so the dialog does not respond until it returns
                // or throws.
                try
                {
                    // registered stays false if the call throws, so the else branch handles
                    // exceptions and refusals alike.
                    registered = svc.ConnectorRegister("", reg);
                }
                catch (Exception)
                {
                }
                // Only a true result from the service changes the stored status.
                if (registered)
                {
					// Set the flags.
					RegistrationHelper.RegistrationStatus status = (RegistrationHelper.RegistrationStatus)GlobalRegistry.MachineConfig.RegistrationStatus;
					// Keeps only the bits in flagMask, such as the retry flag set on load, and
					// clears the rest before the new status is set.
					status &= RegistrationHelper.RegistrationStatus.flagMask;
					// Adds the registered status to the flags that were kept.
					status |= RegistrationHelper.RegistrationStatus.statusRegistered;
					// Written back as an int because the stored value is an int.
					GlobalRegistry.MachineConfig.RegistrationStatus = (int)status;
					// When the form was opened with ShowDialog, setting DialogResult closes it and
					// returns Yes to the caller.
					this.DialogResult = DialogResult.Yes;
                }
                else
                {
                    // Display an error and abort.
                    MessageBox.Show(this, "Unable to register product at this time.  Please try again later.", "Product Registration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Cancel differs from the No that cancelButton returns, so a caller can tell a
                    // failed send from the user backing out.
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

		/// <summary>
		/// Swaps the state list and the state text box when the country moves into or out of the
		/// United States/Canada pair. The Visible tests make a change within the same group (for
		/// example, Canada to United States) do nothing.
		/// </summary>
		private void companyCountryCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Check if we changed away from the US or Canadian.
			if (companyCountryCombo.Text != "United States" && companyCountryCombo.Text != "Canada")
			{
				// Check if the state combo is currently displayed.
				if (companyStateCombo.Visible)
				{
					// Hide the combo and display the text.
					companyStateCombo.Visible = false;
					// Shows the free-text box in the same spot the combo used.
					companyStateText.Visible = true;
					// Carries the chosen province into the text box so the value is not lost.
					companyStateText.Text = companyStateCombo.Text;
				}
			}
			else
			{
				// Check if we changed back to Canada or the US.
				if (!companyStateCombo.Visible)
				{
					// Display the combo box again.
					companyStateCombo.Visible = true;
					// Hides the free-text box so only the combo shows.
					companyStateText.Visible = false;
					// FindString matches by prefix, so "Ont" selects Ontario. With no match it
					// returns -1, which leaves the combo with no selection and disables Next until
					// one is picked.
					companyStateCombo.SelectedIndex = companyStateCombo.FindString(companyStateText.Text);
				}
			}
		}

        /// <summary>
        /// Decides Next on page 0. The required fields are name, city, zip, phone, country and,
        /// depending on the country, either the state combo or the state text. Any one empty field
        /// disables Next.
        /// </summary>
        private void companyInfoControl_Changed(object sender, System.EventArgs e)
        {
            // Make sure that the company panel has all the info that it needs.
            if (companyPhoneText.Text.Length == 0)
            {
				// An empty company phone disables Next.
				this.nextButton.Enabled = false;
			}
            else if (companyCountryCombo.Text.Length == 0)
            {
				// The country combo is empty only until a selection is made; Load preselects the
				// United States when it is in the list.
				this.nextButton.Enabled = false;
			}
            else if ((companyCountryCombo.Text == "United States" || companyCountryCombo.Text == "Canada") && companyStateCombo.Text.Length == 0)
            {
				// For the US or Canada the state must come from the list.
				this.nextButton.Enabled = false;
            }
            else if (companyCountryCombo.Text != "United States" && companyCountryCombo.Text != "Canada" && companyStateText.Text.Length == 0)
			{
				// For other countries the typed state box must not be empty.
				this.nextButton.Enabled = false;
			}
            else if (companyZipText.Text.Length == 0)
            {
				// An empty zip disables Next.
				this.nextButton.Enabled = false;
			}
            else if (companyCityText.Text.Length == 0)
            {
				// An empty city disables Next.
				this.nextButton.Enabled = false;
			}
            else if (companyNameText.Text.Length == 0)
            {
				// An empty company name disables Next.
				this.nextButton.Enabled = false;
			}
			else
			{
				// Reached only when every required field is non-empty; address and fax are not
				// checked.
				this.nextButton.Enabled = true;
			}
        }

        /// <summary>
        /// Decides Next on page 1. Phone, email, last name and first name must all be non-empty.
        /// Only emptiness is tested, not the format.
        /// </summary>
        private void contactInfoControl_Changed(object sender, System.EventArgs e)
        {
            // Make sure that the contact panel has all the info that it needs.
            if (contactPhoneText.Text.Length == 0)
            {
				// An empty contact phone disables Next.
				this.nextButton.Enabled = false;
			}
            else if (contactEmailText.Text.Length == 0)
            {
				// An empty email disables Next.
				this.nextButton.Enabled = false;
			}
            else if (contactLastNameText.Text.Length == 0)
            {
				// An empty last name disables Next.
				this.nextButton.Enabled = false;
			}
			else if (contactFirstNameText.Text.Length == 0)
			{
				// An empty first name disables Next.
				this.nextButton.Enabled = false;
			}
			else
			{
				// Reached only when all four contact fields are non-empty.
				this.nextButton.Enabled = true;
			}
        }

        /// <summary>
        /// Appends appendValue to info only when the box is checked. The ref parameter lets
        /// nextButton_Click build reg.ContactInfo in place.
        /// </summary>
        private void AddContactInfo(ref string info, CheckBox box, string appendValue)
        {
            // Check if the box has been checked.
            if (box.Checked)
            {
                // Append the value to the string.
                info += appendValue;
            }
        }

		/// <summary>
		/// The profile page has no required fields and runs no check, so Next keeps the enabled
		/// state it had when page 1 was left.
		/// </summary>
		private void companyProfilePanel_VisibleChanged(object sender, System.EventArgs e)
		{
			// Check if the window is being displayed.
			if (companyProfilePanel.Visible)
			{
				// Set the focus to the number of employees.
				profileEmployeeCombo.Focus();
			}
		}

		/// <summary>
		/// The panel is shared with page 0's Next button, so its state is recomputed each time this
		/// page appears.
		/// </summary>
		private void contactInfoPanel_VisibleChanged(object sender, System.EventArgs e)
		{
			// Check if the window is being displayed.
			if (contactInfoPanel.Visible)
			{
				// Without this call, coming from page 0 would leave Next enabled even with empty
				// contact fields.
				contactInfoControl_Changed(sender, e);

				// Set the focus to the first name.
				contactFirstNameText.Focus();
			}
		}

		/// <summary>
		/// Also runs when returning via Previous, so Next matches page 0's fields again.
		/// </summary>
		private void companyInfoPanel_VisibleChanged(object sender, System.EventArgs e)
		{
			// Check if the window is being displayed.
			if (companyInfoPanel.Visible)
			{
				// Resets Next for page 0 after page 1 may have changed it.
				companyInfoControl_Changed(sender, e);

				// Set the focus to the company name.
				companyNameText.Focus();
			}
		}

		/// <summary>
		/// Shared Enter handler for the text boxes; it selects all existing text so typing replaces
		/// it.
		/// </summary>
		private void Text_Enter(object sender, System.EventArgs e)
		{
			// Highlight the entire text.
			TextBox txt = sender as TextBox;
			// Any sender that is not a TextBox is ignored.
			if (txt != null)
				txt.SelectAll();
		}

		/// <summary>
		/// Preselects a country, then records whether the dialog has been opened before and reports
		/// that to the service. Any exception in the reporting part is logged and closes the
		/// dialog.
		/// </summary>
		private void RegistrationCollectData_Load(object sender, System.EventArgs e)
		{
			// Select the United States by default.
			int usCountry = companyCountryCombo.FindStringExact("United States");
			// FindStringExact returns -1 when the entry is absent, and the selection is then left
			// unset.
			if (usCountry != -1)
				companyCountryCombo.SelectedIndex = usCountry;

			// Catch any exceptions.
			try
			{
				// Log the unique signups.
				string logVal;

				// Clarify product type.
				string productName;
				// Maps the point-of-sale target to a product name for the report. Any other target
				// sends an empty name.
				switch (Utils.PointOfSaleTarget())
				{
				// This target maps to the name "MSConnecter".
				case "MSPOS10":
					// Product name reported for the first target.
					productName = "MSConnecter";
					// Leaves the switch with that name set.
					break;
				// This target maps to the name "GARLAVEXConnecter".
				case "MSRMS12":
					// Product name reported for the second target.
					productName = "GARLAVEXConnecter";
					// Leaves the switch with that name set.
					break;
				// Every other target string falls through to here.
				default:
					// The empty name is still passed to ConnectorAccessed.
					productName = "";
					// Leaves the switch with the empty name.
					break;
				}

				// Get the reigstration flags.
				RegistrationHelper.RegistrationStatus status = (RegistrationHelper.RegistrationStatus)GlobalRegistry.MachineConfig.RegistrationStatus;
				// Isolates the retry bit. A set bit means an earlier load already ran.
				RegistrationHelper.RegistrationStatus tempStatus = status & RegistrationHelper.RegistrationStatus.flagRetryRegistration;
				// When the bit is already set, this load is reported as a repeat signup.
				if (tempStatus == RegistrationHelper.RegistrationStatus.flagRetryRegistration)
				{
					// This is a repeat signup.
					logVal = "RepeatSignups";
				}
				else
				{
					// Set the flag for the next iteration.
					tempStatus = status | RegistrationHelper.RegistrationStatus.flagRetryRegistration;
					// Stored before the service call, so the next load counts as a repeat even if
					// this report fails.
					GlobalRegistry.MachineConfig.RegistrationStatus = (int)tempStatus;
					// Reported for the first load on this machine.
					logVal = "UniqueSignups";
				}
				// A separate proxy from the one nextButton_Click creates.
				com.beldavex.Services svc = new com.beldavex.Services();
				// A throw here is caught below and closes the dialog, even though the retry flag
				// is already saved.
				svc.ConnectorAccessed(productName, logVal);
			}
			catch (Exception ex)
			{
				// Log the error and cancel the dialog.
				Logger.LogError(Logger.Logs.Admin, "RegistrationCollectData_Load", null, this, ex);
				// Closing from Load ends the dialog before the user sees it.
				this.Close();
			}
		}

		/// <summary>
		/// Clicking the banner opens an offers page in the default browser; the hand cursor set in
		/// the designer signals that it is clickable.
		/// </summary>
		private void bannerPicture_Click(object sender, System.EventArgs e)
		{
			// Launch the browser.
			System.Diagnostics.Process.Start("http://www.pos-connector.example/sba/offers.aspx");
		}
    }
}
