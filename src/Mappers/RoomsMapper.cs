/*
 * Declares an empty class that defines no state or behaviour.
 */
namespace SIMSExtractorLibAdvance.Mappers
{
    public class RoomsMapper
    {
    }
}
