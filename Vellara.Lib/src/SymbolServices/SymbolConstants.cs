/*
 * Shared constants for symbol naming and drawing. TEXT_OFFSET is derived from TEXT_HEIGHT (2.2 ×
 * 0.8 = 1.76). GetDelta scales BENDING_RADIUS by the number of segments.
 */
namespace Vellara.SymbolServices
{
    public static class SymbolConstants
    {
        public const string FAMILY_OR_BLOCK_PREFIX = "FERR";
        public const double MIN_SEGMENT_LENGTH = 5.0;
        public const double TEXT_HEIGHT = 2.2;
        public const double TEXT_OFFSET = TEXT_HEIGHT * 0.8;
        public const double BENDING_RADIUS = 5.0;
        public const string OLD_FAMILY_OR_BLOCK_PREFIX = "FERR_";
        public const double FOLD_RADIUS = 0.8;
        public const double SPACE_BETWEEN_MARK_AND_SYMBOL = 0.2;
    }
}
