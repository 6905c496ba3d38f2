/*
 * Exercises the DMS service's LinkDevice through the faked HTTP layer from Services. Each test
 * puts a canned reply for a named HTTP call in Http.On, links a device, and then checks the
 * response and the HTTP calls recorded in Http.Calls and Http.Args.
 */
using System;
using Lib.Common;
using Lib.Common.Enums;
using Lib.Common.Provisioning;
using Xunit;

namespace Common.Tests
{
    public class DMSServiceTests : Services
    {
        private LinkDeviceResponse Link()
        {
            LinkDeviceResponse result = null;
            // LinkDevice reports through a callback. Returning result straight after the call
            // relies on Fake.Reply invoking that callback synchronously; if it did not, this would
            // return null.
            IoC.Current.Resolve<IDMSService>().LinkDevice("+32470123456", "1234", new FixedLandLine { Number = "021234567" }, r => result = r);
            return result;
        }

        [Fact]
        public void AcceptedBindPollsRegisterStatusWithAuthPasswordUntilActive()
        {
            Http.On["BindFixedNumber"] = Fake.Reply(Success + ",\"AuthPassword\":\"ap-1\"}}");
            Http.On["CheckRegisterStatus"] = Fake.Reply(Success + ",\"Status\":\"ACTIVE\",\"imsAccount\":\"ims-1\",\"imsPassword\":\"enc\"}}");

            var result = Link();

            Assert.Equal(ResponseStatus.SUCCESS, result.Status);
            Assert.Equal("ims-1", result.ImsAccount);
            // Http.Args lines up with Http.Calls by index, so this reads the second argument of
            // the status check.
            Assert.Equal("ap-1", Http.Args[Http.Calls.IndexOf("CheckRegisterStatus")][1]);
        }

        [Fact]
        public void RefusedBindReportsItsErrorCodeWithoutPolling()
        {
            Http.On["BindFixedNumber"] = Fake.Reply("{\"Acknowledgement\":{\"Result\":\"FAILURE\",\"ErrorCode\":\"WRONG_CODE\"}}");

            var result = Link();

            Assert.Equal(ResponseStatus.ERROR, result.Status);
            Assert.Equal("WRONG_CODE", result.ErrorCode);
            Assert.DoesNotContain("CheckRegisterStatus", Http.Calls);
        }
    }
}
