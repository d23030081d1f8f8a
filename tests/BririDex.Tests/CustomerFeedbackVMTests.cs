/*
 * Drives CustomerFeedbackVM without a window. The tests cover its radio properties and submit
 * state, its privacy link commands seen through Navigator's static overlay event, and the label
 * texts expected for each FeedbackType2 value.
 */
using System;
using System.Collections.Generic;
using BririDex.Model;
using HP.SupportFramework.UI.Navigation;
using Xunit;

namespace BririDex.Tests
{
    public class CustomerFeedbackVMTests
    {
        [Fact]
        public void PickingANoReasonAfterAYesReasonLeavesOnlyThatReasonChecked()
        {
            CustomerFeedbackVM questionnaire = new CustomerFeedbackVM();
            // Nothing is chosen on a new questionnaire, so submit starts disabled.
            Assert.False(questionnaire.IsSubmitEnabled);

            // Setting a no reason after a yes reason is expected to clear the yes one, so the
            // seven choices act as one group; the only true is No3, at index 4 of the array.
            questionnaire.RadioYes1IsCheck = true;
            questionnaire.RadioNo3IsCheck = true;

            Assert.Equal(new[] { false, false, false, false, true, false, false }, new[]
            {
                questionnaire.RadioYes1IsCheck, questionnaire.RadioYes2IsCheck, questionnaire.RadioNo1IsCheck,
                questionnaire.RadioNo2IsCheck, questionnaire.RadioNo3IsCheck, questionnaire.RadioNo4IsCheck, questionnaire.RadioNo5IsCheck
            });
            Assert.True(questionnaire.IsSubmitEnabled);
        }

        [Fact]
        public void ClosingThePrivacyLinkHidesTheOverlayItShowed()
        {
            CustomerFeedbackVM questionnaire = new CustomerFeedbackVM();
            List<object> overlayShown = new List<object>();
            // Navigator raises the event with the boxed flag as sender, so the recorded senders
            // form the visibility sequence.
            EventHandler record = (sender, args) => overlayShown.Add(sender);
            Navigator.OverlayVisibilityChanged += record;
            try
            {
                questionnaire.LinkBtn.Execute(null);
                questionnaire.CloseLinkBtn.Execute(null);
            }
            finally
            {
                // The event is static, so the handler is removed even when a command throws;
                // otherwise it would keep recording in later tests.
                Navigator.OverlayVisibilityChanged -= record;
            }

            Assert.Equal(new object[] { true, false }, overlayShown);
        }

        [Fact]
        public void FeedbackTypeChoosesTheLabelsFromTheStringTable()
        {
            // For "4", all five reason labels and the question text change. For "3" only the
            // question is checked, and an unset type gives the default texts.
            CustomerFeedbackVM type4 = new CustomerFeedbackVM { FeedbackType2 = "4" };
            Assert.Equal(new[]
            {
                "The solution did not fit my problem", "A step or a detail is missing", "The fix did not work",
                "The instructions are hard to follow", "Other"
            }, new[] { type4.OptionNo1, type4.OptionNo2, type4.OptionNo3, type4.OptionNo4, type4.OptionNo5 });
            Assert.Equal("Did this help you solve your problem?", type4.HelpfulText);

            Assert.Equal("Are you satisfied with this app?", new CustomerFeedbackVM { FeedbackType2 = "3" }.HelpfulText);
            CustomerFeedbackVM plain = new CustomerFeedbackVM();
            Assert.Equal("Was this information helpful?", plain.HelpfulText);
            Assert.Equal("It is not what I expected", plain.OptionNo1);
        }
    }
}
