/*
 * sqlite-net row naming another person in an incident, keyed by integer Id and linked to its form
 * by both integer id and GUID, with a type, a home and creation audit fields.
 */
using System;
using SQLite;
using Newtonsoft.Json;

namespace Evsavik.Dal.Entities
{
    public class ValvodexOtherPeopleInvolvedInIncidentEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string PeopleName { get; set; }
        public int TypeOfPeople { get; set; }
        public int ValvodexIncidentFormId { get; set; }
        public string ValvodexIncidentFormGuid { get; set; }
        public int HomeId { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
    }
}
