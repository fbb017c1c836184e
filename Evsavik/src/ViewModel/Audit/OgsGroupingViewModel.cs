using Evsavik.ViewModel.Base;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Binding context of an option row in QuestionDetailsPopOverControl; the pop-over reads no
    /// member of it yet.
    /// </summary>
    public class OgsGroupingViewModel : ViewModelBase
    {
    }
}
