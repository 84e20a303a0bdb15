/*
 * Two grid designation styles, stored as short values 0 and 1.
 */
namespace Vellara.RebarGridServices
{
    public enum RebarGridDesignationTypes : short
    {
        Classic,
        Adets
    }
}
