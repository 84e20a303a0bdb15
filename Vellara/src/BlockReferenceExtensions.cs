/*
 * Manages the attribute references of a block reference. AttSync refreshes each existing attribute
 * from the definition attribute with the same tag while keeping its text. AddAttributes creates
 * one attribute reference per attribute definition of the block and fills its text from a
 * dictionary keyed by tag. AttSync works through a transaction and throws if none is available.
 * AddAttributes opens objects straight from their ids and registers the new attributes with the
 * database's transaction manager.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using System;
using System.Collections.Generic;

namespace Vellara
{
    /// <summary>
    /// Extension pour les block references de type dynamic (attributs).
    /// </summary>
    internal static class BlockReferenceExtensions
    {
        /// <summary>
        /// Met à jour les attributs d'un bloc existant en récupérant les infos
        /// de la définition du bloc.
        /// </summary>
        /// <param name="blockReference">Référence de bloc à mettre à jour.</param>
        /// <param name="openCloseTransaction">Transaction Optionclose (utile pour les tests).</param>
        public static void AttSync(this IBlockReferenceWrapper blockReference, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (blockReference == null)
                throw new ArgumentNullException("blockReference");
            if (blockReference.Database == null)
                throw new NullMemberException("blockReference.Database");
            // An active top transaction wins, and the supplied open-close transaction is used only
            // when none is active; GetOrCreateMLeaderStyle uses the opposite order.
            ITransactionWrapper trOrOct = blockReference.Database.TransactionManager.TopTransaction ?? openCloseTransaction;
            if (trOrOct == null)
                throw new NullVariableException("trOrOct");
            IBlockTableRecordWrapper blockDef = (IBlockTableRecordWrapper)trOrOct.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead, false);

            #region Gestion des attributs et champs
            foreach (IObjectIdWrapper id in blockReference.AttributeCollection)
            {
                // Opened for write because SetAttributeFromBlock and TextString both modify it.
                IAttributeReferenceWrapper attRef = (IAttributeReferenceWrapper)trOrOct.GetObject(id, OpenMode.ForWrite, false);
                // Every entity of the definition is scanned for each attribute reference; entities
                // that are not attribute definitions give null from the as cast and are skipped.
                foreach (IObjectIdWrapper attId in blockDef)
                {
                    IAttributeDefinitionWrapper attDef = trOrOct.GetObject(attId, OpenMode.ForRead, false) as IAttributeDefinitionWrapper;
                    // The tag comparison ignores case, so "REF" matches "ref".
                    if (attDef != null && attDef.Tag.Equals(attRef.Tag, StringComparison.OrdinalIgnoreCase))
                    {
                        // The text is saved here and written back after SetAttributeFromBlock, so
                        // only the definition's properties and placement are taken over and the
                        // value shown stays the same.
                        string saveValue = attRef.TextString;
                        attRef.SetAttributeFromBlock(attDef, blockReference.BlockTransform);
                        attRef.TextString = saveValue;
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Ajoute les attributs.
        /// </summary>
        /// <param name="blockReference">Référence du bloc à mettre à jour.</param>
        public static void AddAttributes(this IBlockReferenceWrapper blockReference, Dictionary<string, string> attValues)
        {
            if (blockReference == null)
                throw new ArgumentNullException("blockReference");
            // The definition is opened directly from its id rather than through a transaction.
            IBlockTableRecordWrapper valve = (IBlockTableRecordWrapper)blockReference.BlockTableRecord.GetObject(OpenMode.ForRead, false);
            if (blockReference.Database == null)
                throw new NullMemberException("blockReference");
            foreach (IObjectIdWrapper id in valve)
            {
                IAttributeDefinitionWrapper attDef = id.GetObject(OpenMode.ForRead, false) as IAttributeDefinitionWrapper;
                if (attDef != null)
                {
                    // Each new attribute takes the definition's properties, then BlockTransform
                    // places it at the reference's position, scale and rotation.
                    IAttributeReferenceWrapper attRef = blockReference.Database.NewAttributeReference();
                    attRef.SetPropertiesFrom(attDef);
                    attRef.SetAttributeFromBlock(attDef, blockReference.BlockTransform);
                    // With a null dictionary or a tag absent from it, the definition's default
                    // text is kept; the lookup uses the dictionary's own comparer, so unlike
                    // AttSync it is case-sensitive unless the caller built it otherwise.
                    if (attValues != null && attValues.ContainsKey(attDef.Tag))
                        attRef.TextString = attValues[attDef.Tag];
                    // The attribute is appended to the reference before it is registered with the
                    // transaction manager.
                    blockReference.AttributeCollection.AppendAttribute(attRef);
                    blockReference.Database.TransactionManager.AddNewlyCreatedDBObject(attRef);
                }
            }
        }
    }
}
