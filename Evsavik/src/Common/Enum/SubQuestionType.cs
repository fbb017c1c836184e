/*
 * Three sub-question kinds; YesOrNo is 0, so it is the default.
 */
namespace Evsavik.Common.Enum
{
    public enum SubQuestionType
    {
        YesOrNo = 0,
        FreeText = 1,
        Date = 2
    }
}
