/*
 * Stand-in for the licence service's registration dialog, shown when no authorization code is stored. It is
 * the code entry dialog of AuthorizationCodeForm.cs, whose cancel button can read "Plus tard"; it never
 * returns OK.
 */
using System.Security;

namespace Vellara.CopyProtectionServices
{
	public class RegisterForm : AuthorizationCodeForm
	{
		public RegisterForm(string productName, string registerUrl, string registryKeyPath, SecureString masterKey)
			: base(productName, registerUrl, registryKeyPath, masterKey)
		{
			Message = "Enregistrez " + productName + " : saisissez le code d'autorisation obtenu à l'adresse ci-dessous.";
		}

		/// <summary>
		/// Offers to register later: the cancel button then reads "Plus tard".
		/// </summary>
		public bool ShowLaterButton
		{
			get => btCancel.Text == "Plus &tard";
			set => btCancel.Text = value ? "Plus &tard" : "&Annuler";
		}
	}
}
