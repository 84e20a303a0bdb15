/*
 * Two mark type modes, stored as short values 0 and 1.
 */
namespace Vellara.MarkBlockServices
{
    public enum MarkTypeMode : short
    {
        Classic,
        HA_DX
    }
}
