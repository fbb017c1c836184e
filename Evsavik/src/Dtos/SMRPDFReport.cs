/*
 * Describes one PDF report for an SMR record: report date, initial-report flag and number of
 * actions.
 */
using System;

namespace Evsavik.Dtos
{
    public class SMRPDFReport
    {
        public int ActionsNumber { get; set; }
        public int Id { get; set; }
        public bool IsInitialReport { get; set; }
        public DateTime ReportDate { get; set; }
        public int SMRId { get; set; }
    }
}
