/*
 * Response shapes that each expose an acknowledgement through GetAcknowledgement. The specific
 * types hold a narrower acknowledgement subclass and return it as the base Acknowledgement, so
 * callers can read Result and error fields uniformly.
 */
namespace Lib.Common.DMS
{
    public class DMSResponse : IDMSResponse
    {
        public Acknowledgement Acknowledgement { get; set; }

        public Acknowledgement GetAcknowledgement()
        {
            return Acknowledgement;
        }
    }

    public class BindFixedNumberResponse : IDMSResponse
    {
        public AuthPasswordAcknowledgement Acknowledgement { get; set; }

        public Acknowledgement GetAcknowledgement()
        {
            return Acknowledgement;
        }
    }

    public class CheckDeviceStatusResponse : IDMSResponse
    {
        public StatusAcknowledgement Acknowledgement { get; set; }

        public Acknowledgement GetAcknowledgement()
        {
            return Acknowledgement;
        }
    }

    public class CheckRegisterStatusResponse : IDMSResponse
    {
        public RegisterStatusAcknowledgement Acknowledgement { get; set; }
        public Acknowledgement GetAcknowledgement()
        {
            return Acknowledgement;
        }
    }
}
