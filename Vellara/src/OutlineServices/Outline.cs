/*
 * Treats a polyline as an outline when it carries "VELLARA" extended data made of three values:
 * the application name, a 1070 object type code and a 1005 handle of its rebar grid block
 * reference. Outline wraps the polyline, reads that handle when constructed, and writes it back in
 * SaveStateToDrawing. A static Modified handler collects the ids of changed outlines in one static
 * collection shared by all drawings, and the first id of a batch hooks the document's CommandEnded
 * event. When the command ends, ProcessModified rebuilds each queued outline's rebar grid, symbols
 * and title block, then clears the collection so the next modification starts a new batch.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;
using Exception = System.Exception;

namespace Vellara.OutlineServices
{
	/// <summary>
	/// Wraps a polyline support object; customObjectType and the rebar grid id are the state
	/// persisted in its extended data.
	/// </summary>
	public class Outline
        : CustomObject
    {
        #region Constants

        /// <summary>
        /// Number of typed values in the outline's extended data: application name, type code and
        /// grid handle, in the order SaveStateToDrawing writes them; IsOutline and LoadFromXData
        /// demand exactly this count.
        /// </summary>
        private const int EXTENDED_DATA_LENGTH = 3;
		/// <summary>
		/// ACI color index used when ProcessModified creates the outline and rebar grid layers.
		/// </summary>
		public const int LAYER_COLOR = 252;

		#endregion

		#region Properties

		public Autodesk.AutoCAD.Geometry.Point3dCollection
		Points
        {
            // Builds a new collection on every call from the polyline's vertices in index order,
            // so changes to the result do not touch the polyline; a polyline with no vertices
            // gives an empty collection.
            get
            {
				Autodesk.AutoCAD.Geometry.Point3dCollection
					points = new Autodesk.AutoCAD.Geometry.Point3dCollection
					();
                for (int i = 0; i < Polyline.NumberOfVertices; i++)
                {
                    points.Add(Polyline.GetPoint3dAt(i));
                }
                return points;
            }
        }

		/// <summary>
		/// Stays Null when the polyline has no extended data; otherwise LoadFromXData resolves it
		/// from the stored handle, and ProcessModified replaces it with the new grid's id.
		/// </summary>
		[NonSerialized]
		IObjectIdWrapper rebarGridId =
			ObjectIdWrapper.Null;

		#endregion

		#region Public accessors

		public IPolylineWrapper
		Polyline
		{
			get
			{
				// Throws InvalidCastException if the support object is not a polyline wrapper.
				return (IPolylineWrapper) supportObject;
			}
		}

		public IObjectIdWrapper RebarGridId
		{
			get
			{
				return rebarGridId;
			}
			set
			{
				rebarGridId = value;
			}
		}

		#endregion

		#region Singleton object to hold the list of polyline objects that have been modified

		/// <summary>
		/// Shared by every outline in every open drawing; an empty collection tells Modified that a
		/// new batch begins and that CommandEnded must be hooked.
		/// </summary>
		static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection
			modifiedOutlines =
			new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();

		#endregion

		#region Private methods

		/// <summary>
		/// </summary>
		/// <returns>Millimeter length in drawing units.</returns>
		static double
		GetMillimeterToUnits
		(
			Autodesk.AutoCAD.DatabaseServices.Database db
		)
		{
			// Units not listed in the switch keep the factor 1, the same as millimeters.
			double				res = 1;
			var					dsv =
				new DrawingSystemVars
				(
					new DatabaseWrapper(db),
					"FERR",
					Extension.AddInProperties.Name
				);
			// The factor is one millimeter expressed in drawing units; in a drawing in meters 1 mm
			// is 0.001 units.
			Units				unit =
				dsv.GetUnits();
			switch(unit)
			{
			case Units.Centimeters:
				res = 0.1;
				break;
			case Units.Meters:
				res = 0.001;
				break;
			case Units.Millimeters:
				res = 1;
				break;
			}
			return res;
		}

		#endregion

		#region Public methods

		public Outline
        (
            IPolylineWrapper polyline
        ) : base(polyline)
        {
			// The type is set before reading extended data; LoadFromXData can throw on malformed
			// data, so constructing an Outline can fail.
			customObjectType = CustomObjectType.Outline;
            LoadFromXData();
        }

		/// <summary>
		/// Attaches or detaches the shared static handler; each install needs a matching remove,
		/// though repeated installs still queue an id only once because Modified checks Contains.
		/// </summary>
		public static void
		InstallOrRemoveEventsHandlers
		(
			IDBObjectWrapper obj,
			bool install
		)
		{
			if (install)
			{
				obj.Modified += Modified;
			}
			else
			{
				obj.Modified -= Modified;
			}
		}

		public static bool IsOutline
		(
			IDBObjectWrapper				dbo
		)
		{
			// Objects that are not polylines are never outlines, whatever their extended data.
			if (dbo is IPolylineWrapper == false)
			{
				return false;
			}
			Autodesk.AutoCAD.DatabaseServices.TypedValue[]
				xData = dbo.GetXDataForApplication
				(
					"VELLARA"
				);
			// Group code 1070 holds a 16-bit integer, hence the cast to short before comparing
			// with the outline type value.
			if
			(
				xData.Length == EXTENDED_DATA_LENGTH
				&& xData[1].TypeCode == 1070
				&& (short) xData[1].Value ==
				(int) CustomObjectType.Outline
			)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Fills rebarGridId from the three stored values; a polyline without extended data is left
        /// untouched, and any other shape of data throws.
        /// </summary>
        void LoadFromXData()
        {
            IPolylineWrapper
				polyline = (IPolylineWrapper) supportObject;
            Autodesk.AutoCAD.DatabaseServices.TypedValue[] 
				xData = supportObject.GetXDataForApplication
				(
					"VELLARA"
				);

            if (xData.Length == 0)
                return;

            // Any count other than three, such as data from another object type layout, is
            // rejected.
            if (xData.Length != EXTENDED_DATA_LENGTH)
                throw new ApplicationException(DrawingStrings.WrongExtendedDataFormat);

            if (xData[1].TypeCode != 1070)
            {
                throw new WrongExtendedDataException
				("Problème de lecture du type d'objet dans" +
				" les données étendues du contour.");
            }

            if (xData[2].TypeCode != 1005)
            {
                throw new WrongExtendedDataException
				("Problème de lecture du maintien du treillis" +
				" dans les données étendues du contour.");
            }

			// Group code 1005 holds a database handle, read here as its string form and converted
			// back to a Handle.
			Autodesk.AutoCAD.DatabaseServices.Handle
				handle = AutoCADUtility.StringToHandle
				(
					(string)xData[2].Value
				);
            // Resolving the handle needs the owning database, so the polyline must already belong
            // to one.
            if (polyline.Database == null)
            {
                throw new Exceptions.NullMemberException("Database");
            }
            rebarGridId =
				polyline.Database.GetObjectId(handle);
        }

		/// <summary>
		/// Store modified outline in a singleton short list
		/// to do the work when the triggering command has ended.
		/// </summary>
		static void
		Modified
		(
			object				sender,
			EventArgs			e
		)
		{
			// While events are disabled, modifications are not queued at all, so they never
			// trigger a grid rebuild.
			if (EventManager.EventsEnabled == false)
			{
				return;
			}
			Autodesk.AutoCAD.DatabaseServices.Polyline
				polyline = (Autodesk.AutoCAD.DatabaseServices.Polyline)
				sender;

			// Indispensable before accessing object member.
			if
			(
				polyline.Id.IsErased == true
				|| polyline.IsUndoing == true
			)
			{
				// Erased polylines and changes replayed by undo are ignored, so undoing a
				// modification does not rebuild grids.
				return;
			}
			// Account for the first of a series of modifications.
			if (modifiedOutlines.Count == 0)
			{
				// Listen to the command that triggered
				// the modifications.
				Autodesk.AutoCAD.ApplicationServices.Document
					document = Autodesk.AutoCAD.ApplicationServices.Core.
					Application.DocumentManager.GetDocument
					(
						polyline.Database
					);
				// Without a document for the database, no CommandEnded handler is attached for
				// this batch.
				if (null != document)
				{
					document.CommandEnded +=
						ModifyCommandEnded;
				}
			}
			// Remember that this outline was modified.
			if (!modifiedOutlines.Contains(polyline.Id))
			{
				// The Contains check keeps each outline once, so a polyline modified many times
				// during one command is rebuilt once.
				modifiedOutlines.Add(polyline.Id);
			}

		}
		
		/// <summary>
		/// Calls outline processing when the command that triggered
		/// a series of modifications ends.
		/// </summary>
		static void
		ModifyCommandEnded
		(
			object				sender,
			CommandEventArgs	e
		)
		{
			// ProcessModified traps its own errors, so the unsubscription below is reached and the
			// next batch hooks CommandEnded again.
			ProcessModified
			(
				new HostApplicationServicesWrapper()
			);
			((Autodesk.AutoCAD.ApplicationServices.Document) sender
			).CommandEnded -= ModifyCommandEnded;
		}

		/// <summary>
		/// Regenerates the rebar grids of the modified outlines.
		/// </summary>
		/// <remarks>
		/// <see cref="ModifyCommandEnded"/>
		/// </remarks>
		static void
		ProcessModified
		(
			IHostApplicationServicesWrapper hostApplicationServices
		)
		{
			// Checked outside the try block, so this throw leaves the queued ids in place.
			if (hostApplicationServices == null)
			{
				throw new ArgumentNullException("hostApplicationServices");
			}
			// An exception for any outline stops the loop, is written to Trace, and the remaining
			// queued outlines are not processed.
			try
			{
				foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId
					modifiedOutlineId in modifiedOutlines)
				{
					// Each id carries its own database, so one batch can span several drawings;
					// each outline gets its own transaction.
					DatabaseWrapper
					workingDb = new DatabaseWrapper
						(modifiedOutlineId.Database);
					Autodesk.AutoCAD.DatabaseServices.Database
						db = modifiedOutlineId.Database;
					IObjectIdWrapper
						outlineId = new ObjectIdWrapper
						(modifiedOutlineId);
					using
					(
						ITransactionWrapper
						trans = workingDb.TransactionManager
							.StartTransaction()
					)
					{
						// Opened with erased objects allowed, so an outline erased after being
						// queued can still be opened and skipped below; the constructor reads its
						// grid id.
						Outline
						outline = new Outline
						(
							(IPolylineWrapper) trans.GetObject
							(
								outlineId,
								Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite,
								true
							)
						);
						if
						(
							outline.Polyline.Id.IsNull == true
							|| outline.Polyline.Id.IsErased
						)
						{
							trans.Commit();
							continue;
						}
						// Both layers are ensured with the same ACI color; only the outline layer
						// id is kept, for the cloned outline.
						IObjectIdWrapper
							outlineLayerId =
							((IDatabaseWrapper) workingDb
							).GetOrCreateLayer
							(
								new LayerSpecification
								{
									Name = UserSettingsManager.Instance.
										Settings.OutlineLayer,
									Color = new SerializableColor
										{Color = Outline.LAYER_COLOR,
											ColorMethod = ColorMethod.ByAci
										}
								}
							);
						workingDb.GetOrCreateLayer
							(
								new LayerSpecification
								{
									Name = 
										UserSettingsManager.Instance.
										Settings.RebarGridLayer,
									Color = new SerializableColor
										{Color = Outline.LAYER_COLOR,
										ColorMethod = ColorMethod.ByAci
									}
								}
							);
						// The application must be registered before extended data is written by
						// the SaveStateToDrawing calls below.
						Extension.XData.RegisterXDataApp();
						IBlockTableWrapper
							bt = (IBlockTableWrapper)
								workingDb.BlockTableId.GetObject
								(
									OpenMode.ForWrite, false
								);
						IBlockTableRecordWrapper
							ms = (IBlockTableRecordWrapper) trans.GetObject
							(
								bt[BlockTableRecord.ModelSpace],
								OpenMode.ForWrite,
								false
							);
						// AutoCAD creates an unnamed block table record (BTR)
						// when inserting a block reference in a drawing.
						// Create one and empty it.
						IBlockTableRecordWrapper
						newBtr = workingDb.NewBlockTableRecord();
						// The "*U" name asks for an anonymous block, which receives the
						// regenerated symbols and is referenced at the origin until moved onto the
						// old grid's position.
						newBtr.Name = "*U";
						bt.Add(newBtr);
						IBlockReferenceWrapper
						actualBlockRef =
							workingDb.NewBlockReference
							(
								new Autodesk.AutoCAD.Geometry.Point3d
									(0, 0, 0),
								newBtr.Id
							);
						ms.AppendEntity(actualBlockRef);
						trans.AddNewlyCreatedDBObject(actualBlockRef, true);
						// Generate rebar grid symbols.
						double
							millimeterToUnits =
							GetMillimeterToUnits(db);
						// Converts the area from squared drawing units to square meters; in
						// centimeters an area of 20000 gives 20000 × (1/0.1)² = 2,000,000 mm²,
						// times 0.000001 = 2 m².
						double
							coveredArea = outline.Polyline.Area *
							(double) Math.Pow
							(
								((1 / millimeterToUnits)),
								2
							)
									* 0.000001;
						// Create a dummy grid.
						IBlockReferenceWrapper
						previousRebarGridBlockRef =
							(IBlockReferenceWrapper)
							outline.rebarGridId.GetObject
							(
								OpenMode.ForWrite, false
							);
						// The existing grid is read through the block reference whose id came from
						// the outline's extended data.
						RebarGridServices.RebarGridGroup
						previousRebarGridGroup = new
						RebarGridServices.RebarGridGroup
						(
							previousRebarGridBlockRef
						);
							// The new group copies every foreground and background setting from
							// the old one except NetArea, which takes the recomputed covered area.
							RebarGridServices.RebarGridGroup
							dummyRebarGridGroup = new
							RebarGridServices.RebarGridGroup
							(
								actualBlockRef
							)
							{
								OutlineId =
									previousRebarGridGroup.OutlineId,
								ForegroundRebarGrid =
								{
									Reference =
										previousRebarGridGroup.ForegroundRebarGrid
											.Reference,
									Covering =
										previousRebarGridGroup.ForegroundRebarGrid
											.Covering,
									Mark =
										previousRebarGridGroup.ForegroundRebarGrid
											.Mark,
									NetArea = coveredArea,
									Revision = previousRebarGridGroup.ForegroundRebarGrid.Revision,
									Position =
										previousRebarGridGroup.ForegroundRebarGrid
											.Position
								},
								BackgroundRebarGrid =
								{
									Reference =
										previousRebarGridGroup.BackgroundRebarGrid
											.Reference,
									Covering =
										previousRebarGridGroup.BackgroundRebarGrid
											.Covering,
									Mark =
										previousRebarGridGroup.BackgroundRebarGrid
											.Mark,
									NetArea = coveredArea,
									Revision = previousRebarGridGroup.BackgroundRebarGrid.Revision,
									Position =
										previousRebarGridGroup.BackgroundRebarGrid
											.Position
								}
							};
						actualBlockRef.Position =
							previousRebarGridBlockRef.Position;
						// Checked before the old group is erased, while its title block id can
						// still be read.
						bool
						isTitleBlockValid = 
							previousRebarGridGroup.TitleBlockId
							.IsValidAndNotErased();
						// The outline's extended data now points to the new grid block reference.
						outline.rebarGridId =
							dummyRebarGridGroup.RebarGridId;
						outline.SaveStateToDrawing();
						// Create new model outline.
						IPolylineWrapper
						newModelOutline = (IPolylineWrapper)
							dummyRebarGridGroup.OutlineId.GetObject
						(
							OpenMode.ForWrite, false
						).Clone();
						// The clone of the group's outline is put on the outline layer, and the
						// old group is pointed at it and saved before it is erased below.
						newModelOutline.LayerId = outlineLayerId;
						ms.AppendEntity(newModelOutline);
						trans.AddNewlyCreatedDBObject(newModelOutline, true);
						previousRebarGridGroup.OutlineId =
							newModelOutline.Id;
						previousRebarGridGroup.SaveStateToDrawing();
						// Draw symbols.
						if
						(
							DefaultsPaletteSet.PaletteControl.MainScale
							== Scale.Invalid
						)
						// If the scale specified in the paletter is invalid.
						{
							// Thrown inside the try block, so it is traced, the queue is cleared
							// and this outline's transaction is left uncommitted.
							throw new Exceptions.UserErrorException
							(
								Properties.Resources.
								TheMainScaleSpecifiedInThePaletteIsNotValid
							);
						}
						// Symbol scale in drawing units per millimeter; with an Inverse of 50 in a
						// meter drawing the scale is 50 × 0.001 = 0.05.
						double scale = DefaultsPaletteSet.PaletteControl.MainScale.Inverse
							* millimeterToUnits;
						RebarGridServices.RebarGridSymbolJig
						generator = new
						RebarGridServices.RebarGridSymbolJig
						(
							dummyRebarGridGroup,
							outline.Points,
							scale
						);
						generator.CentralSymbolCenter =
							actualBlockRef.Position;
						// Negating the insertion point moves entities generated in world
						// coordinates into the block's own coordinates; a position of (100, 20, 0)
						// gives the vector (-100, -20, 0).
						Autodesk.AutoCAD.Geometry.Vector3d
						toBtrCs =
							new Autodesk.AutoCAD.Geometry.Vector3d
						(
							-actualBlockRef.Position.X,
							-actualBlockRef.Position.Y,
							-actualBlockRef.Position.Z
						);
						RebarGridServices.RebarGridGroup.DrawSymbol
						(
							generator.GenerateEntities(toBtrCs),
							newBtr,
							scale,
							dummyRebarGridGroup,
							millimeterToUnits
						);
						// A new title block is drawn only when the old one still exists, and at
						// its position.
						if (isTitleBlockValid)
						{
							ReplaceTitleBlock
							(
								previousRebarGridGroup,
								dummyRebarGridGroup,
								scale,
								hostApplicationServices
							);
						}
						// Erase grids.
						RebarGridServices.RebarGridGroup.Erase
						(
							previousRebarGridGroup,
							null
						);
						// The new block reference gets the grid event handlers so later edits to
						// it are tracked.
						RebarGridServices.RebarGridGroup.InstallOrRemoveEventsHandlers
						(
							actualBlockRef,
							true
						);
						// Saved after ReplaceTitleBlock so the new title block id is stored with
						// the new group.
						dummyRebarGridGroup.SaveStateToDrawing();
						trans.Commit();
					}
				}
			}
			catch (System.Exception e)
			{
				Trace.WriteLine(e);
			}
			finally
			{
				// Runs on success and on trapped errors alike, so every queued id is dropped and
				// the next Modified call starts a new batch.
				modifiedOutlines.Clear();
			}
		}

		/// <param name="actualRebarGridGroup">The one the bar table has been
		/// generated for. Its table is currently in the drawing and must
		/// and will be updated.</param>
		static void
		ReplaceTitleBlock
		(
			RebarGridServices.RebarGridGroup actualRebarGridGroup,
			RebarGridServices.RebarGridGroup newRebarGridGroup,
			double scale,
			IHostApplicationServicesWrapper hostApplicationServices
		)
		{
			// Callers must pass a group whose title block is valid, because its database, position
			// and block reference are all read from that id.
			if (actualRebarGridGroup == null)
			{
				throw new System.ArgumentNullException("actualRebarGridGroup");
			}
			if (newRebarGridGroup == null)
			{
				throw new System.ArgumentNullException("newRebarGridGroup");
			}
			if (hostApplicationServices == null)
			{
				throw new System.ArgumentNullException("hostApplicationServices");
			}
			IDatabaseWrapper
				wrappedDb = actualRebarGridGroup.TitleBlockId.Database;
			IBlockTableWrapper
				bt = (IBlockTableWrapper) wrappedDb.BlockTableId.GetObject
				(
					OpenMode.ForWrite,
					false
				);
			IBlockTableRecordWrapper
				ms = (IBlockTableRecordWrapper) bt
					[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace
					].GetObject
					(
						OpenMode.ForWrite,
						false
					);
			IBlockReferenceWrapper
				previousBlockRef =
					(IBlockReferenceWrapper) actualRebarGridGroup.
					TitleBlockId.GetObject(OpenMode.ForWrite, false);
			// The position is read before erasing so the new title block is inserted exactly where
			// the old one was.
			Autodesk.AutoCAD.Geometry.Point3d
				previousPosition = previousBlockRef.Position;
			// Erase it.
			previousBlockRef.Erase();
			// Draw a new
			// "badge" corresponding to the new cross counts
			// inside the table symbol.
			IBlockTableRecordWrapper
				actualRebarGridTitleBlockBlockTableRecord =
				RebarGridServices.RebarGridTitleBlock.
				GenerateTitleBlockBTR
				(
					bt,
					newRebarGridGroup,
					scale,
					hostApplicationServices
				);
			IBlockReferenceWrapper
				br =
				ms.Insert
				(
					actualRebarGridTitleBlockBlockTableRecord,
					previousPosition
				);
			// The inserted reference goes on the title block layer from user settings, created if
			// missing.
			br.LayerId = wrappedDb.GetOrCreateLayer
			(
				UserSettingsManager.Instance.Settings.
				RebarGridTitleBlockLayer
			);
			// Attribute values come from the foreground and background grid revisions of the new
			// group.
			br.AddAttributes(RebarGridServices.RebarGridTitleBlock.GetAttValues(newRebarGridGroup.ForegroundRebarGrid.Revision, newRebarGridGroup.BackgroundRebarGrid.Revision));
			new RebarGridServices.RebarGridTitleBlock(br).SaveStateToDrawing();
			// Only updates the group in memory; the caller's later SaveStateToDrawing on that
			// group persists the new id.
			newRebarGridGroup.TitleBlockId = br.Id;
		}

		/// <summary>
		/// Replaces the support object's extended data with the three values, in the order
		/// IsOutline and LoadFromXData check; the application is registered first because AutoCAD
		/// requires that before its extended data is attached.
		/// </summary>
		public void SaveStateToDrawing()
		{
			Extension.XData.RegisterXDataApp();
			var				typedValues =
				new System.Collections.Generic.List
				<Autodesk.AutoCAD.DatabaseServices.TypedValue>();

			typedValues.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue
                (
					1001,
					"VELLARA"
				)
            );
			typedValues.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue
                	(
						1070,
						customObjectType
					)
            );
			typedValues.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue
                (
					1005,
					RebarGridId.Handle
				)
            );
			supportObject.XData = typedValues.ToArray();
		}

		#endregion
	}
}
