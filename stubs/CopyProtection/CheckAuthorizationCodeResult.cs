/*
 * Stand-in for the licence service's result of an authorization code check (see CopyProtection.cs).
 */
namespace Vellara.CopyProtectionServices
{
	public enum CheckAuthorizationCodeResult
	{
		Ok,
		Invalid,
		Expired,
		SystemDateHasBeenPostponed
	}
}
