/*
 * Shows a modal activation dialog where the user types a license key as four boxes of four
 * characters. Typing in any box moves focus onward once the box is full, and the Activate button
 * is enabled only when all four boxes are full. On click, the key is checked locally by a checksum
 * in IsKeyCodeValid before the injected activation service is called. Only a success result
 * records the key and time in the license data and closes the dialog with OK; every other result
 * shows a message and leaves the dialog open for another try.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARLAVEX.Platform
{
  public class ActivationUI : System.Windows.Forms.Form
  {
	private System.Windows.Forms.Button cancelButton;
	private System.Windows.Forms.Button helpButton;
	private System.Windows.Forms.Panel buttonPanel;
	private System.Windows.Forms.PictureBox bannerPicture;
	private System.Windows.Forms.Button activateButton;
	private System.Windows.Forms.TextBox key1Text;
	private System.Windows.Forms.Label licenseLabel;
	private System.Windows.Forms.Label instructionLabel;
	private System.Windows.Forms.Panel mainPanel;
	private System.Windows.Forms.Label dash1Label;
	private System.Windows.Forms.Label dash2Label;
	private System.Windows.Forms.TextBox key2Text;
	private System.Windows.Forms.Label dash3Label;
	private System.Windows.Forms.TextBox key3Text;
	private System.Windows.Forms.TextBox key4Text;
	private System.ComponentModel.Container components = null;
	private string _product;
	private string _helpTopic;
	private string _helpFile;
	/// <summary>
	/// License record whose LicenseGuid is sent to the service and whose LicenseKey and Activated
	/// are set after a successful activation.
	/// </summary>
	private LicenseData _licenseData;
	private System.Windows.Forms.Label warningLabel;
	private IActivationService _activate;

	protected ActivationUI()
	{
	//
	// Required for Windows Form Designer support
	//
	InitializeComponent();
	}

	/// <summary>
	/// Used by callers that supply the service, license data and product name; the designer uses
	/// the protected parameterless constructor.
	/// </summary>
	internal ActivationUI(IActivationService activate, 
    		ref LicenseData data,
    		string product)
	{
	//
	// Required for Windows Form Designer support
	//
	InitializeComponent();

	_activate = activate;
	_licenseData = data;
	_product = product;

	warningLabel.Text = string.Format("Warning: Product must be activated by {0}",
    		data.Expired.ToShortDateString());
	}

	/// <summary>
	/// Stores the help file and topic that helpButton_Click passes to Help.ShowHelp, so this must
	/// be called before the Help button can work.
	/// </summary>
	public void ShowHelpButton(string helpFile, string helpTopic) 
		{
		_helpFile = helpFile;
		_helpTopic = helpTopic;
		helpButton.Visible = true;
		}

	public void HideHelpButton() 
		{
		helpButton.Visible = false;
		}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
	if( disposing )
	{
		if (components != null) 
		{
		components.Dispose();
		}
	}
	base.Dispose( disposing );
	}

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
	System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ActivationUI));
	this.activateButton = new System.Windows.Forms.Button();
	this.cancelButton = new System.Windows.Forms.Button();
	this.bannerPicture = new System.Windows.Forms.PictureBox();
	this.helpButton = new System.Windows.Forms.Button();
	this.buttonPanel = new System.Windows.Forms.Panel();
	this.dash1Label = new System.Windows.Forms.Label();
	this.key1Text = new System.Windows.Forms.TextBox();
	this.licenseLabel = new System.Windows.Forms.Label();
	this.instructionLabel = new System.Windows.Forms.Label();
	this.mainPanel = new System.Windows.Forms.Panel();
	this.key4Text = new System.Windows.Forms.TextBox();
	this.dash3Label = new System.Windows.Forms.Label();
	this.key3Text = new System.Windows.Forms.TextBox();
	this.dash2Label = new System.Windows.Forms.Label();
	this.key2Text = new System.Windows.Forms.TextBox();
	this.warningLabel = new System.Windows.Forms.Label();
	this.buttonPanel.SuspendLayout();
	this.mainPanel.SuspendLayout();
	this.SuspendLayout();
	// 
	// activateButton
	// 
	this.activateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.activateButton.Enabled = false;
	this.activateButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	this.activateButton.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.activateButton.Location = new System.Drawing.Point(474, 16);
	this.activateButton.Name = "activateButton";
	this.activateButton.TabIndex = 0;
	this.activateButton.Text = "&Activate";
	this.activateButton.Click += new System.EventHandler(this.activateButton_Click);
	// 
	// cancelButton
	// 
	this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.cancelButton.CausesValidation = false;
	this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.cancelButton.Location = new System.Drawing.Point(392, 16);
	this.cancelButton.Name = "cancelButton";
	this.cancelButton.TabIndex = 6;
	this.cancelButton.Text = "&Cancel";
	// 
	// bannerPicture
	// 
	this.bannerPicture.BackColor = System.Drawing.SystemColors.Window;
	this.bannerPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
	this.bannerPicture.Dock = System.Windows.Forms.DockStyle.Top;
	this.bannerPicture.Image = ((System.Drawing.Image)(resources.GetObject("bannerPicture.Image")));
	this.bannerPicture.Location = new System.Drawing.Point(0, 0);
	this.bannerPicture.Name = "bannerPicture";
	this.bannerPicture.Size = new System.Drawing.Size(594, 72);
	this.bannerPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
	this.bannerPicture.TabIndex = 4;
	this.bannerPicture.TabStop = false;
	// 
	// helpButton
	// 
	this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.helpButton.Location = new System.Drawing.Point(56, 16);
	this.helpButton.Name = "helpButton";
	this.helpButton.TabIndex = 5;
	this.helpButton.Text = "&Help";
	this.helpButton.Visible = false;
	this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
	// 
	// buttonPanel
	// 
	this.buttonPanel.Controls.Add(this.helpButton);
	this.buttonPanel.Controls.Add(this.cancelButton);
	this.buttonPanel.Controls.Add(this.activateButton);
	this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
	this.buttonPanel.Location = new System.Drawing.Point(0, 404);
	this.buttonPanel.Name = "buttonPanel";
	this.buttonPanel.Size = new System.Drawing.Size(594, 64);
	this.buttonPanel.TabIndex = 8;
	// 
	// dash1Label
	// 
	this.dash1Label.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.dash1Label.Location = new System.Drawing.Point(208, 168);
	this.dash1Label.Name = "dash1Label";
	this.dash1Label.Size = new System.Drawing.Size(8, 23);
	this.dash1Label.TabIndex = 3;
	this.dash1Label.Text = "-";
	this.dash1Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	// 
	// key1Text
	// 
	this.key1Text.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
	this.key1Text.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.key1Text.Location = new System.Drawing.Point(160, 168);
	this.key1Text.MaxLength = 4;
	this.key1Text.Name = "key1Text";
	this.key1Text.Size = new System.Drawing.Size(48, 23);
	this.key1Text.TabIndex = 2;
	this.key1Text.Text = "";
	this.key1Text.WordWrap = false;
	this.key1Text.TextChanged += new System.EventHandler(this.keyText_TextChanged);
	this.key1Text.Enter += new System.EventHandler(this.keyText_Enter);
	// 
	// licenseLabel
	// 
	this.licenseLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.licenseLabel.Location = new System.Drawing.Point(80, 168);
	this.licenseLabel.Name = "licenseLabel";
	this.licenseLabel.Size = new System.Drawing.Size(80, 23);
	this.licenseLabel.TabIndex = 1;
	this.licenseLabel.Text = "&License key:";
	this.licenseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	// 
	// instructionLabel
	// 
	this.instructionLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.instructionLabel.Location = new System.Drawing.Point(64, 128);
	this.instructionLabel.Name = "instructionLabel";
	this.instructionLabel.Size = new System.Drawing.Size(480, 23);
	this.instructionLabel.TabIndex = 0;
	this.instructionLabel.Text = "Enter your license key to activate this product.";
	// 
	// mainPanel
	// 
	this.mainPanel.Controls.Add(this.warningLabel);
	this.mainPanel.Controls.Add(this.key4Text);
	this.mainPanel.Controls.Add(this.dash3Label);
	this.mainPanel.Controls.Add(this.key3Text);
	this.mainPanel.Controls.Add(this.dash2Label);
	this.mainPanel.Controls.Add(this.key2Text);
	this.mainPanel.Controls.Add(this.dash1Label);
	this.mainPanel.Controls.Add(this.key1Text);
	this.mainPanel.Controls.Add(this.licenseLabel);
	this.mainPanel.Controls.Add(this.instructionLabel);
	this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
	this.mainPanel.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.mainPanel.Location = new System.Drawing.Point(0, 0);
	this.mainPanel.Name = "mainPanel";
	this.mainPanel.Size = new System.Drawing.Size(594, 468);
	this.mainPanel.TabIndex = 7;
	// 
	// key4Text
	// 
	this.key4Text.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
	this.key4Text.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.key4Text.Location = new System.Drawing.Point(328, 168);
	this.key4Text.MaxLength = 4;
	this.key4Text.Name = "key4Text";
	this.key4Text.Size = new System.Drawing.Size(48, 23);
	this.key4Text.TabIndex = 8;
	this.key4Text.Text = "";
	this.key4Text.WordWrap = false;
	this.key4Text.TextChanged += new System.EventHandler(this.keyText_TextChanged);
	this.key4Text.Enter += new System.EventHandler(this.keyText_Enter);
	// 
	// dash3Label
	// 
	this.dash3Label.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.dash3Label.Location = new System.Drawing.Point(320, 168);
	this.dash3Label.Name = "dash3Label";
	this.dash3Label.Size = new System.Drawing.Size(8, 23);
	this.dash3Label.TabIndex = 7;
	this.dash3Label.Text = "-";
	this.dash3Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	// 
	// key3Text
	// 
	this.key3Text.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
	this.key3Text.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.key3Text.Location = new System.Drawing.Point(272, 168);
	this.key3Text.MaxLength = 4;
	this.key3Text.Name = "key3Text";
	this.key3Text.Size = new System.Drawing.Size(48, 23);
	this.key3Text.TabIndex = 6;
	this.key3Text.Text = "";
	this.key3Text.WordWrap = false;
	this.key3Text.TextChanged += new System.EventHandler(this.keyText_TextChanged);
	this.key3Text.Enter += new System.EventHandler(this.keyText_Enter);
	// 
	// dash2Label
	// 
	this.dash2Label.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.dash2Label.Location = new System.Drawing.Point(264, 168);
	this.dash2Label.Name = "dash2Label";
	this.dash2Label.Size = new System.Drawing.Size(8, 23);
	this.dash2Label.TabIndex = 5;
	this.dash2Label.Text = "-";
	this.dash2Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	// 
	// key2Text
	// 
	this.key2Text.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
	this.key2Text.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
	this.key2Text.Location = new System.Drawing.Point(216, 168);
	this.key2Text.MaxLength = 4;
	this.key2Text.Name = "key2Text";
	this.key2Text.Size = new System.Drawing.Size(48, 23);
	this.key2Text.TabIndex = 4;
	this.key2Text.Text = "";
	this.key2Text.WordWrap = false;
	this.key2Text.TextChanged += new System.EventHandler(this.keyText_TextChanged);
	this.key2Text.Enter += new System.EventHandler(this.keyText_Enter);
	// 
	// warningLabel
	// 
	this.warningLabel.Location = new System.Drawing.Point(64, 360);
	this.warningLabel.Name = "warningLabel";
	this.warningLabel.Size = new System.Drawing.Size(472, 23);
	this.warningLabel.TabIndex = 9;
	// 
	// ActivationUI
	// 
	this.AcceptButton = this.activateButton;
	this.AllowDrop = true;
	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
	this.CancelButton = this.cancelButton;
	this.ClientSize = new System.Drawing.Size(594, 468);
	this.Controls.Add(this.buttonPanel);
	this.Controls.Add(this.bannerPicture);
	this.Controls.Add(this.mainPanel);
	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
	this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	this.MaximizeBox = false;
	this.MinimizeBox = false;
	this.Name = "ActivationUI";
	this.Text = "BeldaVex Product Activation";
	this.Load += new System.EventHandler(this.ActivationUI_Load);
	this.buttonPanel.ResumeLayout(false);
	this.mainPanel.ResumeLayout(false);
	this.ResumeLayout(false);

	}

	private void helpButton_Click(object sender, System.EventArgs e)
		{
		System.Windows.Forms.Help.ShowHelp(this, _helpFile, System.Windows.Forms.HelpNavigator.Topic, _helpTopic);
		}

	private void keyText_Enter(object sender, EventArgs e) 
		{
		TextBox tb = sender as TextBox;
		if(tb == null)
			return;

		tb.SelectAll();
		}

	private void keyText_TextChanged(object sender, EventArgs e) 
		{
		TextBox tb = sender as TextBox;
		if(tb == null)
			return;

		// A full box moves focus forward to the next tab stop inside the same panel, without
		// wrapping.
		if(tb.Text.Length == 4) 
			tb.Parent.SelectNextControl(tb, true, true, false, false);

		// Recomputed on every edit in any box; because Activate is also the AcceptButton, Enter
		// does nothing until all 16 characters are present.
		activateButton.Enabled = 
			key1Text.Text.Length == 4 &&
			key2Text.Text.Length == 4 &&
			key3Text.Text.Length == 4 &&
			key4Text.Text.Length == 4;
		} 

	private void activateButton_Click(object sender, EventArgs e) 
		{
		// The boxes hold no dashes, so this is the bare 16-character key that is both checked and
		// sent.
		string licenseKey = key1Text.Text + key2Text.Text + key3Text.Text + key4Text.Text;
		if(!IsKeyCodeValid(licenseKey)) 
			{
			MessageBox.Show(this, "This license key is not valid.  Verify that entered key is correct or contact your reseller or GARLAVEX Solutions at http://www.product-licensing.example to purchase a valid license.",
                                		"BeldaVex Product Activation",
                                		MessageBoxButtons.OK,
                                		MessageBoxIcon.Warning);
			return;
			}
		// The server is contacted only after the local checksum passes.
		ActivateStatus status = _activate.Activate(_product, _licenseData.LicenseGuid, licenseKey);
		switch(status) 
			{
			case ActivateStatus.success:
    				_licenseData.LicenseKey = licenseKey;
    				_licenseData.Activated = DateTime.Now;
    				// Setting DialogResult closes the modal dialog; the other cases leave it open.
    				DialogResult = DialogResult.OK;
    				break;

			case ActivateStatus.connectionFailure:
    				MessageBox.Show(this, "Unable to connect to BeldaVex activation server at this time.  Please try again later.",
                                		"BeldaVex Product Activation",
                                		MessageBoxButtons.OK,
                                		MessageBoxIcon.Warning);
    				break;

			case ActivateStatus.activationFailure:
    				MessageBox.Show(this, "Unable to activate product at this time.  Please try again later.",
                                		"BeldaVex Product Activation",
                                		MessageBoxButtons.OK,
                                		MessageBoxIcon.Warning);
    				break;

			case ActivateStatus.licenseKeyInUse:
    				MessageBox.Show(this, "This license key is already in use.  Contact your reseller or GARLAVEX Solutions at http://www.product-licensing.example to purchase a valid license.",
                                		"BeldaVex Product Activation",
                                		MessageBoxButtons.OK,
                                		MessageBoxIcon.Warning);
    				break;

			case ActivateStatus.licenseKeyNotFound:
    				MessageBox.Show(this, "This license key is not valid.  Contact your reseller or GARLAVEX Solutions at http://www.product-licensing.example to purchase a valid license.",
                                		"BeldaVex Product Activation",
                                		MessageBoxButtons.OK,
                                		MessageBoxIcon.Warning);
    				break;
			}
		}

	/// <summary>
	/// Each group of four characters ends in a check letter built from the three before it and from
	/// a running total that carries across groups. Example for a first group starting "ABC": check
	/// = 65, then 65 + (66 | 65) = 132, then 132 + (67 | 264) = 463; 463 % 26 = 21, so the fourth
	/// character must be 'V'.
	/// </summary>
	private bool IsKeyCodeValid(string licenseKey) 
        {
	// Dashes are removed so that a key typed as four groups with dashes also reaches exactly 16
	// characters.
	licenseKey = licenseKey.Replace("-", "");
	if(licenseKey.Length != 16)
		return false;

	int i = 0;
	char[] t = licenseKey.ToCharArray();
	int segmentNumber = 0;
	int check = 0;
	for(; segmentNumber < 4; segmentNumber++) 
		{
		for(int offset = 0; offset < 3; offset++)
			check += t[i++] | (segmentNumber + offset) * check;
		
		// i now points at the fourth character of the group, and the increment moves it to the
		// start of the next group.
		if(t[i++] != (ushort)('A' + (check % 26)))
			return false;
		}
	return true;
	}

	private void ActivationUI_Load(object sender, EventArgs e) 
		{
		// Focus is set here, once the form is loading, so typing starts in the first box.
		key1Text.Focus();
		}
  }
}
