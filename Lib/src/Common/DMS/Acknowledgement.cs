/*
 * Acknowledgement types carrying a result and error fields. The subclasses add a password, a
 * status, or a status plus account credentials.
 */
namespace Lib.Common.DMS
{
    public class Acknowledgement : IAcknowledgement
    {
        public string Result { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorDescription { get; set; }
    }

    public class AuthPasswordAcknowledgement : Acknowledgement
    {
        public string AuthPassword { get; set; }
    }

    /// <summary>
    /// Inherits Status from StatusAcknowledgement, declared below.
    /// </summary>
    public class RegisterStatusAcknowledgement : StatusAcknowledgement
    {
        public string imsAccount { get; set; }
        public string imsPassword { get; set; }
    }

    public class StatusAcknowledgement : Acknowledgement
    {
        public string Status { get; set; }
    }
}
