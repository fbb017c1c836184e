namespace Evsavik.Common
{
    /// <summary>
    /// Codes the local audit service compares answer scores and section rules against. The
    /// action-required codes follow Enumerators.ActionRequiredTypes (1 must be taken, 2
    /// recommended, 3 not required) and the rule codes follow Enumerators.ActionRequiredRules
    /// (1 to 6: ==, !=, >, <, >=, <=).
    /// </summary>
    public static class Constant
    {
        public enum EActionRequired
        {
            Mandatory = 1,
            Recommended = 2,
            NotRequired = 3
        }

        /// <summary>
        /// Type codes of a numeric answer's ActionRequired, the same codes as EActionRequired.
        /// </summary>
        public enum EAnswerActionType
        {
            Mandatory = 1,
            Recommended = 2,
            NotRequired = 3
        }

        public enum EAnswerActionRules
        {
            EqualTo = 1,
            NotEqualTo = 2,
            GreaterThan = 3,
            LessThan = 4,
            GreaterThanOrEqualTo = 5,
            LessThanOrEqualTo = 6
        }

        /// <summary>
        /// Action priority ids of the priority lookup (1 High, 2 Medium, 3 Low).
        /// </summary>
        public enum EAuditPriority
        {
            High = 1,
            Medium = 2,
            Low = 3
        }
    }
}
