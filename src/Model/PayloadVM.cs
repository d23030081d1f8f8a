using HP.SupportFramework.UI.ViewModel;

namespace BririDex.Model
{
    /// <summary>
    /// Plain data bag for one feedback record; it raises no change events, so the UI is not told
    /// when its fields change.
    /// </summary>
    public class PayloadVM : ViewModelBase
    {
        public PayloadVM() { }
        public string FeedbackType { get; set; }
        public string SourceId { get; set; }
        public string PcTargetId { get; set; }
        public string ModelNumber { get; set; }
        public string ContextId_newSourcePoint { get; set; }
        public string ContextRevision_newContext { get; set; }
        public string QuestionaireInfo { get; set; }
        public string Comments { get; set; }
        public string DateCollected { get; set; }
        public string Nav { get; set; }           

    }
}
