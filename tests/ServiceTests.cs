/*
 * Checks two behaviours through the WCF client from the shared fixture. Question types saved
 * through the service come back in the full list. A failing save reaches the caller as a
 * FaultException that carries the service's own message.
 */
using System.Linq;
using System.ServiceModel;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        private readonly ICBInternalService service;

        public ServiceTests(ServiceFixture fixture)
        {
            service = fixture.Client();
        }

        [Fact]
        public void QuestionTypesSavedOverWcfAreListed()
        {
            service.SaveQuestionType(new QuestionType { Name = "Yes or no" });
            service.SaveQuestionType(new QuestionType { Name = "Free text" });

            string[] names = service.GetAllQuestionTypes().Select(t => t.Name).ToArray();

            Assert.Contains("Yes or no", names);
            Assert.Contains("Free text", names);
        }

        [Fact]
        public void FailingOperationAnswersWithItsOwnMessage()
        {
            // Bundle type 3 is one the save cannot handle, so the failure comes from the server
            // side.
            FaultException fault = Assert.Throws<FaultException>(() => service.SaveWebCustomer(new WebCustomer { BundleType = 3 }));

            Assert.StartsWith("שגיאה בשמירת לקוח", fault.Message);
        }
    }
}
