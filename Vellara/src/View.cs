using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
	public static class View
	{
		/// <summary>
		/// Returns matrix for transforming from WCS coordinates to DCS.
		/// </summary>
		/// <param name="view">The current view of the Document Editor.</param>
		public static Matrix3d GetWCS2DCS( IViewTableRecordWrapper view ) {
			Matrix3d ucs = Matrix3d.PlaneToWorld( view.ViewDirection );
			ucs = Matrix3d.Displacement( view.Target - Point3d.Origin ) * ucs;
			ucs = Matrix3d.Rotation( -view.ViewTwist, view.ViewDirection, view.Target ) * ucs;
			return ucs.Inverse();
		}

		/// <summary>
		/// Zooms around a centered region specified by a given entity.
		/// </summary>
		/// <param name="entity">The entity around which the camera will zoom.</param>
		/// <param name="margin">The margin around the entity represented as percentage of the entity's height.</param>
		public static void ZoomEntity( IEntityWrapper entity, double margin ) {
			if( entity.Bounds is null )
				return;

			Extents3d extents = entity.GeometricExtents;

			ApplicationWrapper app = new ApplicationWrapper();
			IEditorWrapper editor = app.DocumentManager.MdiActiveDocument.Editor;
			using( IViewTableRecordWrapper view = editor.GetCurrentView() ) {
				extents.TransformBy( GetWCS2DCS( view ) );

				double w = ( extents.MaxPoint.Y - extents.MinPoint.Y ) * margin;
				view.Width = extents.MaxPoint.X - extents.MinPoint.X + 2.0 * w;
				view.Height = extents.MaxPoint.Y - extents.MinPoint.Y + 2.0 * w;
				view.CenterPoint = new Point2d(
					( extents.MaxPoint.X + extents.MinPoint.X ) / 2.0,
					( extents.MaxPoint.Y + extents.MinPoint.Y ) / 2.0 );
				view.ViewDirection = Vector3d.ZAxis;
				editor.SetCurrentView( view );
			}
		}

		/// <summary>
		/// Zooms to surround the entire extent of the drawing.
		/// </summary>
		/// <param name="percent">Percent zoom = 1.0 - full zoom; percent zoom > 1.0 zooms out, and less than 1.0 zooms in.</param>
		public static void ZoomExtents( IDocumentWrapper doc, double percent ) {
			IDatabaseWrapper db = doc.Database;
			db.UpdateExt( true );

			Point3d min, max;

			short tileMode = (short)( Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable( "CVPORT" ) );

			if( db.TileMode || ( tileMode > 1 ) ) {
				min = db.Extmin;
				max = db.Extmax;
			}
			else {
				min = db.Pextmin;
				max = db.Pextmax;
			}

			if( min.X > max.X ) {
				return;
			}

			ZoomWindow( doc, min, max, percent );
		}

		/// <summary>
		/// Zooms to a specified rectangular window.
		/// </summary>
		/// <param name="document">The document in which the window should appear.</param>
		/// <param name="min">The minimum extents (lower-left corner) of the window as a 2D or 3D point expressed in WCS.</param>
		/// <param name="max">The maximum extents (upper-right corner) of the window as a 2D or 3D point expressed in WCS.</param>
		/// <param name="percent">Percent zoom = 1.0 - full zoom; percent zoom > 1.0 zooms out, and less than 1.0 zooms in.</param>
		private static void ZoomWindow( IDocumentWrapper document, Point3d min, Point3d max, double percent ) {
			if( document == null )
				throw new System.ArgumentNullException( nameof( document ) );

			using( IViewTableRecordWrapper view = document.Editor.GetCurrentView() ) {
				ZoomBox( view, min, max, percent );
				document.Editor.SetCurrentView( view );
			}
		}

		/// <summary>
		/// Internal helper function to zoom to a box.
		/// </summary>
		/// <param name="view">The current view of the Document Editor.</param>
		/// <param name="min">The minimum extents (lower-left corner) of the window as a 2D or 3D point expressed in WCS.</param>
		/// <param name="max">The maximum extents (upper-right corner) of the window as a 2D or 3D point expressed in WCS.</param>
		/// <param name="percent">Percent zoom = 1.0 - full zoom; percent zoom > 1.0 zooms out, and less than 1.0 zooms in.</param>
		private static void ZoomBox( IViewTableRecordWrapper view, Point3d min, Point3d max, double percent ) {
			double w = view.Width / view.Height;

			Matrix3d mat = GetWCS2DCS( view );

			Extents3d acExtents = new Extents3d();
			Point3d[] corners = GeometryUtility.GetCorners( new Extents3d( min, max ) );
			for( int index = 0; index < corners.Length; index++ ) {
				Point3d pt = corners[ index ].TransformBy( mat );

				if( index == 0 ) {
					acExtents = new Extents3d( pt, pt );
				}
				else {
					acExtents.AddPoint( pt );
				}
			}

			double width = acExtents.MaxPoint.X - acExtents.MinPoint.X;
			double height = acExtents.MaxPoint.Y - acExtents.MinPoint.Y;

			if( width > ( height * w ) ) {
				height = width / w;
			}

			// Apply current zoom factor
			height /= percent;
			width = height * w;

			view.Height = height;
			view.Width = width;

			// Center the view
			view.CenterPoint = new Point2d(
				( acExtents.MinPoint.X + acExtents.MaxPoint.X ) / 2.0,
				( acExtents.MinPoint.Y + acExtents.MaxPoint.Y ) / 2.0 );
		}
	}
}
