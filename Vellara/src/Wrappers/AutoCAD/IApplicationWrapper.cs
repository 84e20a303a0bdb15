/*
 * Declares the application-level AutoCAD operations that callers reach through an interface:
 * documents, the working database, system variables and overrules.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IApplicationWrapper
    {
        IDocumentCollectionWrapper DocumentManager { get; }
        IDocumentWrapper MdiActiveDocument { get; set; }
        IOverruleWrapper DrawOverrule { get; }
        IRXObjectWrapper RXObject { get; }
        IDatabaseWrapper WorkingDatabase { get; set; }
        void AddOverrule(IRXClassWrapper targetClass, IOverruleWrapper overrule, bool atLast);
        IDocumentWrapper GetDocument(IDatabaseWrapper database);
        /// <summary>
        /// The flags choose whether the new database gets a default drawing and whether it has no
        /// document.
        /// </summary>
        IDatabaseWrapper NewDatabase(bool buildDefaultDrawing, bool noDocument);
        void RemoveOverrule(IRXClassWrapper targetClass, IOverruleWrapper overrule);
        void SetSystemVariable(string name, object value);
    }
}
