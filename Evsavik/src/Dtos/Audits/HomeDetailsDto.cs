/*
 * Groups a homes list with answer sets and generic answers, three lists that stay null until
 * assigned.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class HomeDetailsDto
    {
        public List<HomeListItem> HomesList { get; set; }

        public List<AnswersSetDto> AnswerTypes { get; set; }

        public List<GenericAnswersDto> GenericAnswers { get; set; }
    }
}
