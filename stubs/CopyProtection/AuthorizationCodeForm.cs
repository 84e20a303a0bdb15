/*
 * Stand-in for the licence service's code entry dialogs (see RegisterForm.cs and AuthCodeForm.cs): the
 * product logo, a message, a link to the web page where a code is obtained and a masked field for the code.
 * "Valider" asks CopyProtection, which refuses every code: the dialog then says why and stays open. It never
 * closes with OK and never stores a code.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Security;
using System.Windows.Forms;

namespace Vellara.CopyProtectionServices
{
	public abstract class AuthorizationCodeForm : Form
	{
		private readonly string productName;
		private readonly SecureString masterKey;
		private PictureBox pbLogo;
		private Label lbMessage;
		private LinkLabel llUrl;
		private MaskedTextBox mtbCode;
		private Label lbError;
		private Button btValidate;
		protected Button btCancel;

		protected AuthorizationCodeForm(string productName, string url, string registryKeyPath, SecureString masterKey)
		{
			this.productName = productName;
			this.masterKey = masterKey;
			InitializeComponent();
			Text = productName + " - Code d'autorisation";
			llUrl.Text = url;
			llUrl.Visible = !string.IsNullOrEmpty(url);
		}

		public string AuthCodeMask
		{
			get => mtbCode.Mask;
			set => mtbCode.Mask = value;
		}

		public PictureBoxSizeMode LogoSizeMode
		{
			get => pbLogo.SizeMode;
			set => pbLogo.SizeMode = value;
		}

		public Image ProductLogo
		{
			get => pbLogo.Image;
			set => pbLogo.Image = value;
		}

		public string Message
		{
			get => lbMessage.Text;
			set => lbMessage.Text = value;
		}

		private void BtValidate_Click(object sender, EventArgs e)
		{
			string code = mtbCode.Text.Replace(" ", "");
			switch (new CopyProtection().CheckAuthorizationCode(productName, code, masterKey))
			{
				case CheckAuthorizationCodeResult.Expired:
					lbError.Text = "Ce code d'autorisation a expiré.";
					break;
				case CheckAuthorizationCodeResult.SystemDateHasBeenPostponed:
					lbError.Text = "La date du système a été reculée.";
					break;
				default:
					lbError.Text = "Ce code d'autorisation n'est pas valide.";
					break;
			}
		}

		private void LlUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start(llUrl.Text);
		}

		private void InitializeComponent()
		{
			this.pbLogo = new PictureBox();
			this.lbMessage = new Label();
			this.llUrl = new LinkLabel();
			this.mtbCode = new MaskedTextBox();
			this.lbError = new Label();
			this.btValidate = new Button();
			this.btCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.SuspendLayout();
			this.pbLogo.Location = new Point(12, 12);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new Size(200, 50);
			this.pbLogo.TabStop = false;
			this.lbMessage.Location = new Point(12, 72);
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Size = new Size(420, 60);
			this.lbMessage.Text = "Saisissez votre code d'autorisation.";
			this.llUrl.Location = new Point(12, 136);
			this.llUrl.Name = "llUrl";
			this.llUrl.Size = new Size(420, 18);
			this.llUrl.TabIndex = 3;
			this.llUrl.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LlUrl_LinkClicked);
			this.mtbCode.Location = new Point(12, 160);
			this.mtbCode.Name = "mtbCode";
			this.mtbCode.Size = new Size(420, 20);
			this.mtbCode.TabIndex = 0;
			this.lbError.ForeColor = Color.Firebrick;
			this.lbError.Location = new Point(12, 186);
			this.lbError.Name = "lbError";
			this.lbError.Size = new Size(420, 18);
			this.btValidate.Location = new Point(276, 212);
			this.btValidate.Name = "btValidate";
			this.btValidate.Size = new Size(75, 23);
			this.btValidate.TabIndex = 1;
			this.btValidate.Text = "&Valider";
			this.btValidate.UseVisualStyleBackColor = true;
			this.btValidate.Click += new EventHandler(this.BtValidate_Click);
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(357, 212);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "&Annuler";
			this.btCancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.btValidate;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(444, 247);
			this.Controls.Add(this.pbLogo);
			this.Controls.Add(this.lbMessage);
			this.Controls.Add(this.llUrl);
			this.Controls.Add(this.mtbCode);
			this.Controls.Add(this.lbError);
			this.Controls.Add(this.btValidate);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
