/*
 * Holds the name of the linetype definition file as a constant.
 */
namespace Vellara
{
    internal static class Constants
    {
        public const string LINE_TYPE_FILE_NAME = "acad.lin";
    }
}
