/*
 * Attribute tag strings matched against balloon block attribute definitions.
 */
namespace Vellara
{
    public static class AttributeTags
    {
        public const string MARK = "NUME";
        public const string TEXT = "TEXT";
        public const string REVISION = "IREV";
    }
}
