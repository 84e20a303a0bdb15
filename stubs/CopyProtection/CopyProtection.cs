/*
 * Stand-in for the licence service that checks Vellara's authorization codes, which cannot be had here. It
 * always refuses: no code is ever valid, so none carries an expiry date and no day of use remains. The licence
 * check of the add-in (CopyLock) therefore stays in force; nothing here lets a code, a setting or a date pass it.
 */
using System;
using System.Security;

namespace Vellara.CopyProtectionServices
{
	public class CopyProtection
	{
		/// <summary>
		/// The expiry date a code carries. No code is valid, so none carries one: the earliest date is returned.
		/// </summary>
		public DateTime GetExpirationDate(string authCode)
		{
			return DateTime.MinValue;
		}

		/// <summary>
		/// Days left before the code expires, 0 once it has.
		/// </summary>
		public int GetNumberOfDaysRemaining(string authCode)
		{
			return Math.Max(0, (GetExpirationDate(authCode).Date - DateTime.Today).Days);
		}

		/// <summary>
		/// Checks a code for a product. No code is ever valid.
		/// </summary>
		public CheckAuthorizationCodeResult CheckAuthorizationCode(string productName, string authCode, SecureString masterKey)
		{
			return CheckAuthorizationCodeResult.Invalid;
		}
	}
}
