/*
 * Wraps a block table record. It sets whether the record can be exploded, appends entities to it,
 * and enumerates both the entities it owns and the block references that point to it. All ids come
 * back as object id wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	public class BlockTableRecordWrapper : SymbolTableRecordWrapper, IBlockTableRecordWrapper
	{
		public BlockTableRecord BlockTableRecord => (BlockTableRecord)DBObject;
		public bool Explodable
		{
			get => BlockTableRecord.Explodable;
			set => BlockTableRecord.Explodable = value;
		}

		public BlockTableRecordWrapper(BlockTableRecord blockTableRecord) : base(blockTableRecord)
		{
		}

		public IObjectIdWrapper DrawOrderTableId => new ObjectIdWrapper(BlockTableRecord.DrawOrderTableId);

		public IObjectIdWrapper AppendEntity(IEntityWrapper entity)
		{
			if (entity == null)
			{
				throw new ArgumentNullException(nameof(entity));
			}

			// The entity must be an EntityWrapper; the id returned is the one AutoCAD assigns when
			// the entity joins this record.
			return new ObjectIdWrapper(BlockTableRecord.AppendEntity(((EntityWrapper)entity).Entity));
		}

		public IEnumerable<IObjectIdWrapper> GetBlockReferenceIds(bool directOnly, bool forceValidity)
		{
			// directOnly and forceValidity go straight to AutoCAD, and the resulting ids are
			// wrapped lazily as the sequence is read.
			return BlockTableRecord
				.GetBlockReferenceIds(directOnly, forceValidity)
				.Cast<ObjectId>()
				.Select(oi => new ObjectIdWrapper(oi))
				.Cast<IObjectIdWrapper>();
		}

		public IEnumerator<IObjectIdWrapper> GetEnumerator()
		{
			// Yields the ids of the entities this record owns, wrapping each one on demand.
			return BlockTableRecord.Cast<ObjectId>().Select(id => (IObjectIdWrapper)new ObjectIdWrapper(id)).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
