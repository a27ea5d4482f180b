/*
 * An empty public mapper class with no fields, methods or behaviour.
 */
using SIMS.Entities;

namespace SIMSExtractorLibAdvance.Mappers.Behaviour
{
    public class PositiveMapper
    {
    }
}
