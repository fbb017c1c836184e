/*
 * Pairs a Count with a DateOfIncident, both non-nullable.
 */
using System;

namespace Evsavik.Dtos
{
    public class SummaryData
    {
        public int Count { get; set; }

        public DateTimeOffset DateOfIncident { get; set; }
    }
}
