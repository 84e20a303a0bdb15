/*
 * Asks the user whether distribution dimensions should show spans or bars and saves the answer as
 * a drawing system variable. The format already stored picks the default keyword, and a prompt
 * that does not end with OK writes nothing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// This command set a system variable to save text format used for distribution dimensions.
    /// </summary>
    public class DistributionDimTextFormatCommand : ICommand
    {
        public void Execute()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // The transaction is committed on every path that reaches its end, including a
            // cancelled prompt.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // The next code block is for prompt.

                PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(
                    "Format de texte à utiliser pour les cotes de répartition: ");
                // StringResult returns the global names "Spans" and "Bars", which the switch below
                // matches; the localized DrawingStrings are only what the user sees.
                pKeyOpts.Keywords.Add("Spans", DrawingStrings.Spans);
                pKeyOpts.Keywords.Add("Bars", DrawingStrings.Rebars);
                var drawingSysVars = new DrawingSystemVars(new DatabaseWrapper(doc.Database),
                    "FERR", Extension.AddInProperties.Name);

                // Any stored format other than these two cases leaves no default, so pressing
                // Enter does not pick a keyword.
                switch (drawingSysVars.GetDistributionDimTextFormat())
                {
                    case DistributionDimTextFormatEnum.MarkNbOfSpansStep:
                        pKeyOpts.Keywords.Default = "Spans";
                        break;
                    case DistributionDimTextFormatEnum.MarkNbOfRebarsDiameterStep:
                        pKeyOpts.Keywords.Default = "Bars";
                        break;
                }

                pKeyOpts.AppendKeywordsToMessage = true;
                PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
                if (pKeyRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    // Each case maps a keyword back to the enum value that set it as the default
                    // above.
                    switch (pKeyRes.StringResult)
                    {
                        case "Spans":
                            drawingSysVars.SetDistributionDimTextFormat(DistributionDimTextFormatEnum.MarkNbOfSpansStep);
                            break;
                        case "Bars":
                            drawingSysVars.SetDistributionDimTextFormat(DistributionDimTextFormatEnum.MarkNbOfRebarsDiameterStep);
                            break;
                    };
                }

                tr.Commit();
            }
        }
    }
}
