/*
 * Declares a class with no members, so it does nothing.
 */
namespace SIMSExtractorLibAdvance.Mappers.Gradesets
{
    public class HistoryMapper
    {
    }
}
