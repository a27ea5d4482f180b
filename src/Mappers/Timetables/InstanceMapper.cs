/*
 * Declares an empty class holding no fields, methods or behaviour.
 */
namespace SIMSExtractorLibAdvance.Mappers.Timetables
{
    public class InstanceMapper
    {
    }
}
