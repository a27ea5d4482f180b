/*
 * A public mapper class with an empty body and no state.
 */
using FrogExtractorLibrary.Data.Assessment;

namespace SIMSExtractorLibAdvance.Mappers.Assessment
{
    public class ResultsMapper
    {
    }
}
