/*
 * SQLite row logging one API request, keyed by a Guid: its URL, its request and response times as
 * text, and a log string.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ApiResponseTimeEntitiy
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string RequestUrl { get; set; }
        public string RequestTime { get; set; }
        public string LogString { get; set; }
        public string ResponseTime { get; set; }
    }
}
