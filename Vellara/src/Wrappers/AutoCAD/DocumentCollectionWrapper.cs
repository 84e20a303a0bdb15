/*
 * Wraps the AutoCAD DocumentCollection, turning its documents into DocumentWrapper instances and
 * unwrapping documents or databases that are passed back in.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DocumentCollectionWrapper : IDocumentCollectionWrapper
 {
  public DocumentCollectionWrapper(DocumentCollection documentCollection)
  {
   this.DocumentCollection = documentCollection ?? throw new ArgumentNullException(nameof(documentCollection));
  }
  public DocumentCollection DocumentCollection { get; }
  public IDocumentWrapper? MdiActiveDocument
  {
   // Null when no document is active.
   get => this.DocumentCollection.MdiActiveDocument == null ? null : new DocumentWrapper(this.DocumentCollection.MdiActiveDocument);
   set
   {
    // Anything that is not a DocumentWrapper, including null, throws NullVariableException before
    // reaching AutoCAD.
    if (!(value is DocumentWrapper documentWrapper)) throw new NullVariableException(nameof(documentWrapper));
    this.DocumentCollection.MdiActiveDocument = documentWrapper.Document;
   }
  }
  /// <summary>
  /// A null database throws ArgumentNullException, and a database with no open document gives null.
  /// </summary>
  public IDocumentWrapper? GetDocument(IDatabaseWrapper database) => this.DocumentCollection.GetDocument(((DatabaseWrapper)(database ?? throw new ArgumentNullException(nameof(database)))).Database) is Document document ? new DocumentWrapper(document) : null;
  /// <summary>
  /// The opened document is always wrapped, and DocumentWrapper's constructor throws if Open yields
  /// null.
  /// </summary>
  public IDocumentWrapper? Open(string fullPath, bool forReadOnly) => new DocumentWrapper(DocumentCollectionExtension.Open(this.DocumentCollection, fullPath, forReadOnly));
 }
}
