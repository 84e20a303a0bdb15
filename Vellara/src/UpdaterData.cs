using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara {
	/// <summary>
	///   Contains the parameters of an <see cref="ObjectModifiedEventArgs" />.
	/// </summary>
	public class UpdaterData {
		/// <summary>Gets added DB object ids.</summary>
		/// <remarks>
		///   Please note that added does not concern insertion of block references, there
		///   is a note on DBTransactionManager for its TopTransaction property that should
		///   explain what is considered as addition and what is considered as modification.
		/// </remarks>
		public IEnumerable<ObjectId> AddedElementIds { get; }

		/// <summary>Gets deleted DB object ids.</summary>
		/// <remarks>
		///   Please note that deleted does not concern erasing of all the block references
		///   on the Document, there is a note on DBTransactionManager for its
		///   TopTransaction property that should explain what is considered as addition
		///   and what is considered as modification.
		/// </remarks>
		public IEnumerable<ObjectId> DeletedElementIds { get; }

		/// <summary>Gets modified DB object ids.</summary>
		/// <remarks>
		///   Please note that modified may include erasing of a block reference, there
		///   is a note on DBTransactionManager for its TopTransaction property that should
		///   explain what is considered as addition and what is considered as modification.
		/// </remarks>
		public IEnumerable<ObjectId> ModifiedElementIds { get; }

		public Database Database { get; }

		/// <summary>
		///   Initializes a new instance of the <see cref="UpdaterData" /> class.
		/// </summary>
		/// <param name="database">The database.</param>
		/// <param name="addedElementIds">The added element ids.</param>
		/// <param name="deletedElementIds">The deleted element ids.</param>
		/// <param name="modifiedElementIds">The modified element ids.</param>
		public UpdaterData(Database database, IEnumerable<ObjectId> addedElementIds, IEnumerable<ObjectId> deletedElementIds,
			IEnumerable<ObjectId> modifiedElementIds) {
			Database = database ?? throw new ArgumentNullException(nameof(database));
			AddedElementIds =
				addedElementIds ?? throw new ArgumentNullException(nameof(addedElementIds));
			DeletedElementIds =
				deletedElementIds ?? throw new ArgumentNullException(nameof(deletedElementIds));
			ModifiedElementIds = modifiedElementIds ??
				throw new ArgumentNullException(nameof(modifiedElementIds));
		}
	}
}
