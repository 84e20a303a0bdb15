/*
 * Gives callers AutoCAD's application-level services through wrapper interfaces: the document
 * manager, the active document, the working database, overrule registration and system variables.
 * Each getter builds a new wrapper around the current AutoCAD object on every read. Setters and
 * methods get the AutoCAD object back by casting their arguments to the concrete wrapper classes.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Vellara.BarServices;

namespace Vellara.Wrappers.AutoCAD
{
	public class ApplicationWrapper : IApplicationWrapper
	{
		/// <summary>
		/// Shared instance; the only state, the draw overrule, is static, so every instance behaves
		/// alike.
		/// </summary>
		public static IApplicationWrapper Instance { get; } = new ApplicationWrapper();

		public IDocumentCollectionWrapper DocumentManager => new DocumentCollectionWrapper(Application.DocumentManager);
		public IDocumentWrapper MdiActiveDocument
		{
			// When no document is active, this returns null rather than a wrapper.
			get =>
				Application.DocumentManager.MdiActiveDocument != null ?
				new DocumentWrapper(Application.DocumentManager.MdiActiveDocument) :
				null;
			// Only a DocumentWrapper can be assigned; assigning null passes null through to
			// AutoCAD.
			set => Application.DocumentManager.MdiActiveDocument = ((DocumentWrapper)value)?.Document;
		}
		/// <summary>
		/// A single overrule object is shared by all readers of DrawOverrule, so AddOverrule and
		/// RemoveOverrule can act on the same instance.
		/// </summary>
		private static readonly IOverruleWrapper drawOverrule = new NotFilledPolylineDrawOverrule();
		public IOverruleWrapper DrawOverrule => drawOverrule;
		public IRXObjectWrapper RXObject => new RXObjectWrapper();
		public IDatabaseWrapper WorkingDatabase
		{
			get =>
				Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase != null ?
				new DatabaseWrapper(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase) :
				null;
			set => Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = ((DatabaseWrapper)value)?.Database;
		}

		public void AddOverrule(IRXClassWrapper targetClass, IOverruleWrapper overrule, bool atLast)
		{
			if (targetClass == null)
			{
				throw new ArgumentNullException(nameof(targetClass));
			}

			if (overrule == null)
			{
				throw new ArgumentNullException(nameof(overrule));
			}

			// The overrule is cast to NotFilledPolylineDrawOverrule, so any other IOverruleWrapper
			// implementation throws InvalidCastException here; targetClass must be an
			// RxClassWrapper.
			Overrule.AddOverrule(((RxClassWrapper)targetClass).RxClass, (Overrule)(NotFilledPolylineDrawOverrule)overrule, atLast);
		}

		public IDocumentWrapper GetDocument(IDatabaseWrapper database)
		{
			if (database == null)
			{
				throw new ArgumentNullException(nameof(database));
			}

			// If no document owns this database, AutoCAD returns null and so does this method.
			var doc = Application.DocumentManager.GetDocument(((DatabaseWrapper)database).Database);
			return doc != null ? new DocumentWrapper(doc) : null;
		}

		public IDatabaseWrapper NewDatabase(bool buildDefaultDrawing, bool noDocument)
		{
			return new DatabaseWrapper(new Autodesk.AutoCAD.DatabaseServices.Database(buildDefaultDrawing, noDocument));
		}

		public void RemoveOverrule(IRXClassWrapper targetClass, IOverruleWrapper overrule)
		{
			if (targetClass == null)
			{
				throw new ArgumentNullException(nameof(targetClass));
			}

			if (overrule == null)
			{
				throw new ArgumentNullException(nameof(overrule));
			}

			Overrule.RemoveOverrule(((RxClassWrapper)targetClass).RxClass, (Overrule)(NotFilledPolylineDrawOverrule)overrule);
		}

		public void SetSystemVariable(string name, object value)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			Application.SetSystemVariable(name, value);
		}
	}
}
