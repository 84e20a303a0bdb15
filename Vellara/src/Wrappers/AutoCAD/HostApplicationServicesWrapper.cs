/*
 * Reads and sets AutoCAD's working database through the database wrapper. The getter wraps
 * whatever AutoCAD reports without checking for null, and the setter needs a DatabaseWrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class HostApplicationServicesWrapper : IHostApplicationServicesWrapper
	{
		public IDatabaseWrapper WorkingDatabase
		{
			get => new DatabaseWrapper(HostApplicationServices.WorkingDatabase);
			set => HostApplicationServices.WorkingDatabase = ((DatabaseWrapper)value).Database;
		}
	}
}
