/*
 * Builds jig point prompt options from a message and returns them wrapped, behind the factory
 * interface.
 */
using Autodesk.AutoCAD.EditorInput;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    class JigPromptPointOptionsFactory : IJigPromptPointOptionsFactory
    {
        public IJigPromptPointOptionsWrapper NewPromptPointOptions(string message)
        {
            return new JigPromptPointOptionsWrapper(new JigPromptPointOptions(message));
        }
    }
}
