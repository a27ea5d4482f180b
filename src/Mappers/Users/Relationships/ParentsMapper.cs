/*
 * Declares an empty class with no fields or methods at all.
 */
namespace SIMSExtractorLibAdvance.Mappers.Users.Relationships
{
    public class ParentsMapper
    {
    }
}
