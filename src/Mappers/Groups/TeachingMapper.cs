/*
 * Declares an empty class that holds no fields or methods.
 */
namespace SIMSExtractorLibAdvance.Mappers.Groups
{
    public class TeachingMapper
    {
    }
}
