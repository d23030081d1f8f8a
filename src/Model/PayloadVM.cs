/*
 * Holds one feedback record as ten string properties with no validation, and renders them as plain
 * text lines.
 */
using System;
using HP.SupportFramework.UI.ViewModel;

namespace BririDex.Model
{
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

        /// <summary>
        /// Lists the fields, one Name=Value a line, in the order they are declared
        /// </summary>
        public override string ToString()
        {
            // A null property shows as just its name and an equals sign, for example "Comments=",
            // because concatenation treats null as empty. The lines are joined with no trailing
            // newline.
            return string.Join(Environment.NewLine,
                "FeedbackType=" + FeedbackType,
                "SourceId=" + SourceId,
                "PcTargetId=" + PcTargetId,
                "ModelNumber=" + ModelNumber,
                "ContextId_newSourcePoint=" + ContextId_newSourcePoint,
                "ContextRevision_newContext=" + ContextRevision_newContext,
                "QuestionaireInfo=" + QuestionaireInfo,
                "Comments=" + Comments,
                "DateCollected=" + DateCollected,
                "Nav=" + Nav);
        }
    }
}
