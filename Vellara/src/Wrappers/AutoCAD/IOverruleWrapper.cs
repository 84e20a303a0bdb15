/*
 * Declares an overrule that can be limited to objects carrying extended data of one registered
 * application.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IOverruleWrapper
    {
        void SetXDataFilter(string registeredApplicationName);
    }
}
