/*
 * Declares a mapper class that has no members and does nothing.
 */
using FrogExtractorLibrary.Data.Attendance;

namespace SIMSExtractorLibAdvance.Mappers.Attendance
{
    public class LessonsMapper
    {
    }
}
