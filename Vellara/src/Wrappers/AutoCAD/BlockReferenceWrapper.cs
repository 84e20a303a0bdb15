/*
 * Wraps a block reference and passes position, scale, rotation, normal, transform and the
 * referenced block table record through to AutoCAD. It also exposes the reference's attributes and
 * its explode operation.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class BlockReferenceWrapper : EntityWrapper, IBlockReferenceWrapper
	{
		public BlockReference BlockReference => (BlockReference)DBObject;
		public string Name => BlockReference.Name;
		public Point3d Position
		{
			get => BlockReference.Position;
			set => BlockReference.Position = value;
		}
		/// <summary>
		/// Each read builds a new collection wrapper over the reference's live attribute
		/// collection.
		/// </summary>
		public IAttributeCollectionWrapper AttributeCollection => new AttributeCollectionWrapper(BlockReference.AttributeCollection);
		public Scale3d ScaleFactors
		{
			get => BlockReference.ScaleFactors;
			set => BlockReference.ScaleFactors = value;
		}
		public IObjectIdWrapper BlockTableRecord
		{
			get => new ObjectIdWrapper(BlockReference.BlockTableRecord);
			// Only ObjectIdWrapper values are accepted; setting this points the reference at a
			// different block table record.
			set => BlockReference.BlockTableRecord = ((ObjectIdWrapper)value).Id;
		}
		public Matrix3d BlockTransform
		{
			get => BlockReference.BlockTransform;
			set => BlockReference.BlockTransform = value;
		}
		public double Rotation
		{
			get => BlockReference.Rotation;
			set => BlockReference.Rotation = value;
		}
		public Vector3d Normal
		{
			get => BlockReference.Normal;
			set => BlockReference.Normal = value;
		}

		public BlockReferenceWrapper(BlockReference blockReference) : base(blockReference)
		{
		}

		public void Explode(DBObjectCollectionWrapper entities)
		{
			if (entities == null)
			{
				throw new ArgumentNullException(nameof(entities));
			}

			// The exploded entities are added to the caller-supplied collection, which must
			// already exist; the method itself returns nothing.
			BlockReference.Explode(entities.DBObjectCollection);
		}
	}
}
