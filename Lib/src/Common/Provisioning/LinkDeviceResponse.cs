namespace Lib.Common.Provisioning
{
    /// <summary>
    /// The IMS password arrives encrypted and the service decrypts it before storing it.
    /// </summary>
    public class LinkDeviceResponse : DMSProvisioningResponse
    {
        /// <summary>
        /// Gets or sets the ims account.
        /// </summary>
        /// <value>
        /// The ims account.
        /// </value>
        public string ImsAccount { get; set; }

        /// <summary>
        /// Gets or sets the ims password.
        /// </summary>
        /// <value>
        /// The ims password.
        /// </value>
        public string ImsPassword { get; set; }
    }
}
