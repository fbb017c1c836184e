/*
 * Two question types; YesOrNo is 0, so it is the default.
 */
namespace Evsavik.Common.Enum
{
    public enum QuestionTypeEnum
    {
        YesOrNo = 0,
        MultipleChoice = 1
    }
}
