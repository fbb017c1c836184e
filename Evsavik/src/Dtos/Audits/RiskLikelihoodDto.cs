/*
 * One risk likelihood with its display text, a numeric Value and a lookup key.
 */
namespace Evsavik.Dtos.Audits
{
    public class RiskLikelihoodDto
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
        public string LookupKey { get; set; }
    }
}
