/*
 * Stand-in for the licence service's renewal dialog, shown when the stored authorization code is invalid or
 * has expired. It is the code entry dialog of AuthorizationCodeForm.cs; it never returns OK.
 */
using System.Security;

namespace Vellara.CopyProtectionServices
{
	public class AuthCodeForm : AuthorizationCodeForm
	{
		public AuthCodeForm(string productName, string rentUrl, string registryKeyPath, SecureString masterKey)
			: base(productName, rentUrl, registryKeyPath, masterKey)
		{
		}
	}
}
