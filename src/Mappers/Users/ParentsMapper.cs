/*
 * Declares a class with no members, state or behaviour defined.
 */
namespace SIMSExtractorLibAdvance.Mappers.Users
{
    public class ParentsMapper
    {
    }
}
