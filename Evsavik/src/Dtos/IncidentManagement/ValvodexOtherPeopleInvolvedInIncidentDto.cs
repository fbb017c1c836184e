/*
 * Records one other person named on an incident form, with a people-type int, the form's id and
 * guid, home id and creation audit data.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement
{
    public class ValvodexOtherPeopleInvolvedInIncidentDto
    {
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
