/*
 * Wraps an open AutoCAD Document, exposing its editor, database and transaction manager as new
 * wrappers on every read. Its events and commands are forwarded directly to the document.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DocumentWrapper : IDocumentWrapper
 {
  public DocumentWrapper(Document document)
  {
   this.Document = document ?? throw new ArgumentNullException(nameof(document));
  }
  public Document Document { get; }
  public IEditorWrapper Editor => new EditorWrapper(this.Document.Editor);
  /// <summary>
  /// The returned DatabaseWrapper shares the document's database, so disposing it disposes that
  /// database too.
  /// </summary>
  public IDatabaseWrapper Database => new DatabaseWrapper(this.Document.Database);
  public ITransactionManagerWrapper TransactionManager => new TransactionManagerWrapper(this.Document.TransactionManager);
  public bool IsNamedDrawing => this.Document.IsNamedDrawing;
  public string Name => this.Document.Name;
  /// <summary>
  /// Returns the document's own table, so entries stored here are shared by every wrapper of the
  /// same document.
  /// </summary>
  public Hashtable UserData => this.Document.UserData;
  /// <summary>
  /// Disposing the returned object releases the lock, so wrap the work in a using block.
  /// </summary>
  public IDisposable LockDocument() => this.Document.LockDocument();
  public void CloseAndDiscard() => this.Document.CloseAndDiscard();
  public object GetAcadDocument() => this.Document.GetAcadDocument();
  public event CommandEventHandler CommandEnded
  {
   add => this.Document.CommandEnded += value;
   remove => this.Document.CommandEnded -= value;
  }
  public event CommandEventHandler CommandCancelled
  {
   add => this.Document.CommandCancelled += value;
   remove => this.Document.CommandCancelled -= value;
  }
  public event CommandEventHandler CommandWillStart
  {
   add => this.Document.CommandWillStart += value;
   remove => this.Document.CommandWillStart -= value;
  }
  public event EventHandler ImpliedSelectionChanged
  {
   add => this.Document.ImpliedSelectionChanged += value;
   remove => this.Document.ImpliedSelectionChanged -= value;
  }
  /// <summary>
  /// The command string is queued on the document and is not run before this method returns.
  /// </summary>
  public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => this.Document.SendStringToExecute(command, activate, wrapUpInactiveDoc, echoCommand);
 }
}
