/*
 * Wraps a multileader whose block content carries a mark attribute and a text attribute. It gives
 * typed access to mark, bar count, diameter and spacing, and records which of these the text
 * shows. The constructor parses the leader's attributes into these properties, and
 * SaveStateToDrawing formats the properties back into fresh attribute references. Static helpers
 * find or load the left or right balloon block definition and recognise a balloon by its VELLARA
 * xdata.
 */
namespace Vellara.BalloonServices
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.AutoCAD.Geometry;
	using Vellara.Exceptions;
	using Vellara.Wrappers.AutoCAD;
	using Vellara.Properties;

	public class Balloon : Annotation
	{
		public string Mark { get; set; } = "";
		private int numberOfBars = 1;
		public int NumberOfBars
		{
			get => this.numberOfBars;
			set
			{
				// Zero or negative counts are rejected, so a parsed count of 0 also throws here.
				if (value <= 0) { throw new ArgumentOutOfRangeException(nameof(value), "Value must be greater than zero."); }
				this.numberOfBars = value;
			}
		}
		public double BarDiameter { get; set; }
		public double BarHorizontalDistribution { get; set; }

		/// <summary>
		/// This default holds only when the block has no text attribute; reading one replaces it
		/// with just the flags its text shows.
		/// </summary>
		public BalloonOptions Options { get; set; } = BalloonOptions.Diameter | BalloonOptions.NumberOfBars;


		public Balloon(IMLeaderWrapper mLeader) : base(mLeader)
		{
			this.customObjectType = CustomObjectType.Balloon;
			// Parsing runs inside the constructor, so the leader must already have its block
			// content set.
			this.LoadStateFromAttributes();
		}

		private void LoadStateFromAttributes()
		{
			IMLeaderWrapper mLeader = (IMLeaderWrapper)this.SupportEntity;

			// Walks the entities of the block definition and, for each one whose DXF name is
			// ATTDEF, reads the leader's own attribute for it.
			foreach (IObjectIdWrapper objectId in (IBlockTableRecordWrapper)mLeader.BlockContentId.GetObject(OpenMode.ForRead, false))
			{
				if (objectId != null && objectId.ObjectClass.DxfName == "ATTDEF")
				{
					using (IAttributeReferenceWrapper attributeReference = mLeader.GetBlockAttribute(objectId))
					{
						this.ReadAttribute(attributeReference);
					}
				}
			}
		}

		private void ReadAttribute(IAttributeReferenceWrapper attributeReference)
		{
			if (attributeReference == null) { throw new ArgumentNullException(nameof(attributeReference)); }

			switch (attributeReference.Tag)
			{
				case AttributeTags.MARK:
					this.Mark = attributeReference.TextString.Trim();
					break;
				case AttributeTags.TEXT:
					{
						// Rebuilds the flags from the text: "3 %%c12 /150" gives count 3, diameter
						// 12 and spacing 150 with all three flags set. A missing part leaves its
						// flag off and falls back to 1 bar, diameter 10 or spacing 0.
						this.Options = BalloonOptions.None;

						Regex numberOfBarsRegex = new Regex("^([0-9]+)");
						Match numberOfBarsMatch = numberOfBarsRegex.Match(attributeReference.TextString);
						if (numberOfBarsMatch.Success)
						{
							NumberOfBars = int.Parse(numberOfBarsMatch.Groups[1].Value);
							this.Options |= BalloonOptions.NumberOfBars;
						}
						else { NumberOfBars = 1; }

						// %%c is the AutoCAD control code for the diameter sign, and numbers are
						// parsed with invariant culture, so a dot is the decimal separator.
						Regex barDiameterRegex = new Regex("%%c([0-9\\.]+)");
						Match barDiameterMatch = barDiameterRegex.Match(attributeReference.TextString);
						if (barDiameterMatch.Success)
						{
							this.BarDiameter = double.Parse(barDiameterMatch.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
							this.Options |= BalloonOptions.Diameter;
						}
						else { this.BarDiameter = 10; }

						Regex barHorizontalDistributionRegex = new Regex("/([0-9\\.]+)$");
						Match barHorizontalDistributionMatch = barHorizontalDistributionRegex.Match(attributeReference.TextString);
						if (barHorizontalDistributionMatch.Success)
						{
							this.BarHorizontalDistribution = double.Parse(barHorizontalDistributionMatch.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
							this.Options |= BalloonOptions.HorizontalDistribution;
						}
						else { this.BarHorizontalDistribution = 0; }
					}
					break;
			}
		}

		public static IObjectIdWrapper GetBalloonBlockId(IApplicationWrapper application, IDatabaseWrapper database,
			Point3d arrowStartPoint, Point3d markInsertionPoint)
		{
			if (database == null) { throw new ArgumentNullException(nameof(database)); }
			if (application == null) { throw new ArgumentNullException(nameof(application)); }

			IBlockTableWrapper blockTable = (IBlockTableWrapper)database.BlockTableId.GetObject(OpenMode.ForRead, false);
			// With a settings name of BALLOON and the mark right of the arrow, the block is
			// BALLOON-Right, loaded from BALLOON-Right.dwg in the blocks directory if the drawing
			// lacks it.
			string blockName = UserSettingsManager.Instance.Settings.BalloonBlockName;

			bool onTheRight = MLeaderUtility.IsOnTheRight(arrowStartPoint, markInsertionPoint);
			blockName += "-" + (onTheRight ? "Right" : "Left");

			if (!blockTable.Has(blockName))
			{
				string fullFileName = Path.Combine(UserSettingsManager.Instance.Settings.BlocksDirectory, blockName + ".dwg");
				if (!File.Exists(fullFileName)) { throw new ApplicationException(string.Format(DrawingStrings.FileNotFound, fullFileName)); }

				// The file is read into a side database and inserted under the block name, which
				// returns the new definition's id; the side database is then disposed.
				using (IDatabaseWrapper tempDb = application.NewDatabase(false, false))
				{
					tempDb.ReadDwgFile(fullFileName, FileShare.Read, true, null);
					return database.Insert(blockName, tempDb, false);
				}
			}

			return blockTable[blockName];
		}

		public static bool IsBalloon(IDBObjectWrapper dbo)
		{
			if (dbo == null) { throw new ArgumentNullException(nameof(dbo)); }
			if (!(dbo is IMLeaderWrapper)) { return false; }

			TypedValue[] xData = dbo.GetXDataForApplication("VELLARA");
			// Needs exactly four VELLARA xdata values whose second is a 16-bit integer equal to
			// the Balloon code 4; objects that are not multileaders return false.
			if (xData.Length == 4 && xData[1].TypeCode == (int)DxfCode.ExtendedDataInteger16 && (short)xData[1].Value == (short)CustomObjectType.Balloon) { return true; }

			return false;
		}

		public override void SaveStateToDrawing()
		{
			base.SaveStateToDrawing();

			IMLeaderWrapper mLeader = (IMLeaderWrapper)this.SupportEntity;
			// Base state is written first, then the leader is opened for write so its attributes
			// can be replaced.
			mLeader.UpgradeOpen();

			IBlockTableRecordWrapper balloonBlockTableRecord =
				(IBlockTableRecordWrapper)mLeader.BlockContentId.GetObject(OpenMode.ForRead, false);
			// Attribute definitions are in block coordinates, so each one is shifted by the block
			// position to sit on the leader's block.
			Matrix3d matrixForDisplacement = Matrix3d.Displacement(mLeader.BlockPosition.GetAsVector());

			foreach (IObjectIdWrapper objectId in balloonBlockTableRecord)
			{
				if (objectId != null)
				{
					IAttributeDefinitionWrapper attDef = objectId.GetObject(OpenMode.ForRead, false) as IAttributeDefinitionWrapper;

					if (attDef != null)
					{
						if (attDef.Tag.Equals(AttributeTags.MARK, StringComparison.OrdinalIgnoreCase))
						{
							SetAttributeValue(mLeader, matrixForDisplacement, attDef, this.Mark);
						}
						else if (attDef.Tag.Equals(AttributeTags.TEXT, StringComparison.OrdinalIgnoreCase))
						{
							List<string> components = new List<string>();
							// Parts are joined by spaces in the order count, diameter, spacing, as
							// in "3 %%c12 /150". Spacing is left out when its flag is off or it is
							// not positive, and an empty option set writes an empty string.
							if (this.Options.HasFlag(BalloonOptions.NumberOfBars)) { components.Add(this.NumberOfBars.ToString()); }
							if (this.Options.HasFlag(BalloonOptions.Diameter)) { components.Add("%%c" + this.BarDiameter.ToString(CultureInfo.InvariantCulture)); }
							if (this.Options.HasFlag(BalloonOptions.HorizontalDistribution) && this.BarHorizontalDistribution > 0) { components.Add("/" + this.BarHorizontalDistribution.ToString(CultureInfo.InvariantCulture)); }
							SetAttributeValue(mLeader, matrixForDisplacement, attDef, string.Join(" ", components));
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a new attribute reference from the definition, places it, and hands it to the
		/// leader under the definition's id; the leader must belong to a database.
		/// </summary>
		private static void SetAttributeValue(IMLeaderWrapper mLeader, Matrix3d displacement, IAttributeDefinitionWrapper attDef,
			string value)
		{
			if (mLeader == null) { throw new ArgumentNullException(nameof(mLeader)); }
			if (attDef == null) { throw new ArgumentNullException(nameof(attDef)); }
			if (value == null) { throw new ArgumentNullException(nameof(value)); }
			if (mLeader.Database == null) { throw new NullMemberException("Database"); }

			using (IAttributeReferenceWrapper attRef = mLeader.Database.NewAttributeReference())
			{
				attRef.SetAttributeFromBlock(attDef, displacement);
				attRef.Position = attDef.Position.TransformBy(displacement);
				attRef.TextString = value;
				attDef.UpgradeOpen();
				mLeader.SetBlockAttribute(attDef.Id, attRef);
			}
		}
	}
}
