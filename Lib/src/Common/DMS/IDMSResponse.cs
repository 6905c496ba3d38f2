namespace Lib.Common.DMS
{
    /// <summary>
    /// A parsed DMS reply; every reply carries an acknowledgement.
    /// </summary>
    public interface IDMSResponse
    {
        Acknowledgement GetAcknowledgement();
    }

    public interface IAcknowledgement
    {
        string Result { get; set; }

        string ErrorCode { get; set; }

        string ErrorDescription { get; set; }
    }
}
