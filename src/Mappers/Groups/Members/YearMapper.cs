/*
 * Declares an empty class with no fields, methods or behaviour.
 */
namespace SIMSExtractorLibAdvance.Mappers.Groups.Members
{
    public class YearMapper
    {
    }
}
