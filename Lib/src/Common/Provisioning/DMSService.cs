/*
 * Talks to the DMS HTTP service to list fixed lines and the devices on them, to activate or
 * deactivate a device on a line, and to request SMS codes, special numbers, device status, terms
 * and conditions, and QoS reports. Each public method stores its callback in a field and passes a
 * private Handle method to IDMSHTTPService. That handler reads the acknowledgement's Result
 * ("SUCCESS" or "FAILURE") and builds the response handed to the stored callback. Linking and
 * unlinking take several steps: once the order is accepted, status checks are repeated on
 * thread-pool threads after fixed pauses until a final state, a count limit or, for linking, a
 * time limit is reached. The callbacks, poll counters, selected line and auth password are
 * instance fields, so each kind of operation can have only one request in progress per instance.
 * Device and FixedLandLine hold the data parsed from the eligibility reply.
 */
#define android
using System;
using System.Collections.Generic;
using Lib.Common;
using Lib.Common.Provisioning;
using Lib.Common.DMS;
using System.Threading;
using Lib.Common.Contracts;
using Lib.Common.Enums;
using Lib.Common.Calling;


namespace Lib.Common.Provisioning
{
	/// <summary>
	/// Device.
	/// </summary>
	public class Device {

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public string Id { get; set; }
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

        /// <summary>
        /// Name with each " || " sequence turned into a single space, e.g. "Phone || Kitchen"
        /// becomes "Phone Kitchen"; a null Name gives null through the ?. operator.
        /// </summary>
        public string DisplayName {get { return Name?.Replace(" || ", " "); } }

		/// <summary>
		/// Gets or sets the phone number.
		/// </summary>
		/// <value>The phone number.</value>
		public string PhoneNumber { get; set; }

        /// <summary>
        /// Sets the created at.
        /// </summary>
        /// <value>The created at.</value>
        public DateTime CreatedAt { set { this.createdAt = value; } }
        /// <summary>
        /// Backing store for the write-only CreatedAt setter; HandleFixedLandLinesResult fills it
        /// from the service's creation timestamp, and no getter in this class exposes it.
        /// </summary>
        private DateTime createdAt;

		/// <summary>
		/// Gets or sets the modified at.
		/// </summary>
		/// <value>The modified at.</value>
		public DateTime ModifiedAt { get; set; }

	}

	/// <summary>
	/// Fixed land line.
	/// </summary>
	public class FixedLandLine  {

		/// <summary>
		/// Gets or sets the number.
		/// </summary>
		/// <value>The number.</value>
		public string Number { get; set; }

        /// <summary>
        /// Remaining activations allowed on this line, copied from the service's remaining count;
        /// the allowed total goes to the write-only TotalSlots.
        /// </summary>
        public int AvailableSlots { get; set; }

		/// <summary>
		/// Sets the total slots.
		/// </summary>
		/// <value>The total slots.</value>
        public int TotalSlots { set { this.totalSlots = value; } }
        /// <summary>
        /// Backing store for the write-only TotalSlots setter; the allowed count is kept here with
        /// no getter in this class.
        /// </summary>
        private int totalSlots;

		/// <summary>
		/// Gets or sets the devices.
		/// </summary>
		/// <value>The devices.</value>
		public List<Device> Devices { get; set; }
	}

	/// <summary>
	/// DMS service.
	/// </summary>
	public class DMSService : IDMSService
    {
		/// <summary>
		/// Transport for every request; resolved once in the constructor, and each call is given
		/// one of the Handle methods below as its completion handler.
		/// </summary>
		private IDMSHTTPService dmsHttpService;
		/// <summary>
		/// Supplies the device, session, app, OS and account values sent with requests; they are
		/// read when each request is built, so changes to it affect the next request.
		/// </summary>
		private ITalbetorService talbetorService;
        /// <summary>
        /// Each operation keeps a single pending callback in its own field; starting the same
        /// operation again before the reply arrives replaces it, so the earlier reply is delivered
        /// to the newer callback.
        /// </summary>
        private Action<FixedLandLinesResponse> landLinesCallback;
        private Action<DMSProvisioningResponse> smsRequestCallback;
        private Action<DMSProvisioningResponse> unlinkDeviceCallback;
        private Action<SpecialNumberResponse> specialNumberCallback;
        private Action<LinkDeviceResponse> linkDeviceCallback;
        private Action<DeviceStatusResponse> checkDeviceStatusCallback;
        /// <summary>
        /// Receives the terms-and-conditions payload, or null when the HTTP request fails.
        /// </summary>
        private Action<string> tcCallback;
        /// <summary>
        /// Receives true when the QoS report's HTTP request succeeds, false otherwise.
        /// </summary>
        private Action<bool> qosCallback;

        /// <summary>
        /// Password from a successful bind reply; CheckRegisterStatus sends it with every poll, so
        /// HandleBindFixedNumberResult must set it before polling starts.
        /// </summary>
        public string authPassword;
        /// <summary>
        /// Line chosen in LinkDevice; CheckRegisterStatus reads its Number on every poll.
        /// </summary>
        public FixedLandLine selectedLandLine;
		/// <summary>
		/// Start of the registration polling window; the 5-minute limit in
		/// HandleCheckRegisterStatusResult is measured from this value.
		/// </summary>
		public DateTime CheckRegisterStatusStartedAt;


        /// <summary>
        /// Device being unlinked; CheckUnlinkStatus sends its Id on every poll.
        /// </summary>
        private Device unlinkDevice;
        /// <summary>
        /// Unlink polls sent since UnlinkDevice reset it to 0; polling stops when it reaches 10.
        /// </summary>
        private int unlinkStatusChecks;
		/// <summary>
		/// Registration polls sent since LinkDevice reset it to 0; polling stops at 150 or after 5
		/// minutes.
		/// </summary>
		private int registerStatusChecks;
		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Lib.Common.Provisioning.DMSService"/> class.
		/// </summary>
		public DMSService()
        {
			// Both dependencies are resolved when the service is constructed, so the IoC container
			// must already have them registered.
			this.dmsHttpService = IoC.Current.Resolve<IDMSHTTPService> ();
			this.talbetorService = IoC.Current.Resolve<ITalbetorService> ();
		}

		/// <summary>
		/// Fetches the fixed land lines.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void FetchFixedLandLines(Action<FixedLandLinesResponse> callback)
        {
			// A null callback is allowed here because the handler checks before invoking it, which
			// lets a finished unlink refresh the data with no listener.
			this.landLinesCallback = callback;
            dmsHttpService.GetVoipServiceInfo(talbetorService.DeviceId, talbetorService.SessionId, talbetorService.AppVersion, talbetorService.Brand, talbetorService.Model, talbetorService.OsVersion, HandleFixedLandLinesResult);
        }

        /// <summary>
        /// Turns the eligibility reply into one FixedLandLine per eligibility item. Status starts
        /// as the HTTP status, and the body is parsed only on an HTTP success, where the
        /// acknowledgement then decides SUCCESS or ERROR.
        /// </summary>
        private void HandleFixedLandLinesResult(DMSHTTPResponse<VoipServiceInfoResponse> response) {
			
			var result = new FixedLandLinesResponse ();
			result.Status = response.HttpStatus;
			result.StatusCode = response.StatusCode;
            try
            {
                if (response.HttpStatus == ResponseStatus.SUCCESS) {
                    result.ErrorDescription = response.DMSResponse.GetAcknowledgement().ErrorDescription;
                    result.ErrorCode = response.DMSResponse.GetAcknowledgement().ErrorCode;
                    // Only a literal "SUCCESS" result fills FixedLandLines; any other result
                    // leaves the list unset and sets Status to ERROR.
                    if (response.DMSResponse.GetAcknowledgement().Result == "SUCCESS") {
                        result.Status = ResponseStatus.SUCCESS;
                        result.FixedLandLines = new List<FixedLandLine>();
                        foreach (VOIPServiceEligibilityInfoItem info in response.DMSResponse.VOIPServiceEligibilityInfoList)
                        {
                            var fixedLand = new FixedLandLine();
                            fixedLand.Number = info.VOIPServiceEligibilityInfo.VOIPServiceEligibilityOnFixedLineInfo.PhoneNumberId;
                            fixedLand.AvailableSlots = info.VOIPServiceEligibilityInfo.VOIPServiceEligibilityOnFixedLineInfo.AllowedVOIPServicesSummary.NumberOfVOIPServicesRemaining;
                            fixedLand.TotalSlots = info.VOIPServiceEligibilityInfo.VOIPServiceEligibilityOnFixedLineInfo.AllowedVOIPServicesSummary.NumberOfVOIPServicesAllowed;
                            fixedLand.Devices = new List<Device>();
                            // Devices are read only when the list is non-empty and its first entry
                            // carries a VOIPService; otherwise the line is added with an empty
                            // Devices list.
                            if (info.VOIPServiceEligibilityInfo.VOIPServices.Count > 0 && info.VOIPServiceEligibilityInfo.VOIPServices[0].VOIPService != null) {
                                foreach (var sels in info.VOIPServiceEligibilityInfo.VOIPServices)
                                {
                                    // Entries without an MSISDN are skipped; a later entry whose
                                    // VOIPService is null throws here and is caught below.
                                    if (sels.VOIPService.MSISDN != null) {
                                        var device = new Device();
                                        device.Id = sels.VOIPService.VOIPDeviceInfo.VOIPDeviceId;
                                        device.Name = sels.VOIPService.VOIPDeviceInfo.voipdeviceTypeName.nonEmptyStringType;
                                        device.PhoneNumber = sels.VOIPService.MSISDN;
                                        device.CreatedAt = sels.VOIPService.CreationInfo.Timestamp;
                                        device.ModifiedAt = sels.VOIPService.ModificationInfo.Timestamp;
                                        fixedLand.Devices.Add(device);
                                    }
                                }
                            }
                            // Each eligibility item becomes a line even when it has no devices.
                            result.FixedLandLines.Add(fixedLand);
                        }
                    } else {
                        result.Status = ResponseStatus.ERROR;
                    }
                }
            }
            catch(NullReferenceException) {
                // A missing nested field at any depth stops parsing and reports ERROR; lines added
                // before the throw remain in FixedLandLines.
                result.Status = ResponseStatus.ERROR;
            }
			// The null check is needed because a finished unlink calls FetchFixedLandLines(null)
			// to refresh without a listener.
			if (landLinesCallback != null) {
                landLinesCallback(result);
            }
		}

        /// <summary>
        /// Unlinks the device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="landLine">Land line.</param>
        /// <param name="callback">Callback.</param>
        public void UnlinkDevice(Device device, FixedLandLine landLine, Action<DMSProvisioningResponse> callback)
        {
            // Reset the poll counter and keep the device so that CheckUnlinkStatus can send its Id
            // on each later poll.
            this.unlinkStatusChecks = 0;
            this.unlinkDevice = device;
			this.unlinkDeviceCallback = callback;
			// Builds a deactivation order from the device's MSISDN, Id and Name and the land
			// line's number.
			var input = VOIPOrderInput.Instantiate();
			input.VOIPOrderAction = "DEACTIVATE_VOIP_SERVICE";
			input.VOIPServiceProvisioningInput.VOIPServiceModification.MSISDN = device.PhoneNumber;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.Language = this.talbetorService.Language;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.RelatedFixedLineModification.PhoneNumberId = landLine.Number;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.VOIPDeviceModification.VOIPDeviceId = device.Id;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.VOIPDeviceModification.VOIPDeviceTypeName = device.Name;
            dmsHttpService.UnlinkDevice(talbetorService.DeviceId, talbetorService.SessionId, talbetorService.AppVersion, talbetorService.Brand, talbetorService.Model, talbetorService.OsVersion, talbetorService.TCVersion, input, HandleUnlinkDeviceResult);
        }

        /// <summary>
        /// An accepted order does not finish the unlink: on SUCCESS, polling starts and the
        /// callback waits for the status checks. A rejected order or an HTTP failure is reported at
        /// once.
        /// </summary>
        private void HandleUnlinkDeviceResult(DMSHTTPResponse<DMSResponse> response)
        {
			var result = new DMSProvisioningResponse (); 
			result.Status = response.HttpStatus;
			result.StatusCode = response.StatusCode;

            if (response.HttpStatus == ResponseStatus.SUCCESS)
            {
                result.ErrorDescription = response.DMSResponse.GetAcknowledgement().ErrorDescription;
                result.ErrorCode = response.DMSResponse.GetAcknowledgement().ErrorCode;

                if (response.DMSResponse.GetAcknowledgement().Result == "SUCCESS")
                {
                    // The first status check is sent after the 5-second pause in
                    // StartNewUnlinkStatusCheck.
                    this.StartNewUnlinkStatusCheck();
                }
                else
                {
                    result.Status = ResponseStatus.ERROR;
                    this.unlinkDeviceCallback(result);
                }
            }
            else {
                this.unlinkDeviceCallback(result);
            }
        }

        /// <summary>
        /// The check is counted before it is sent, so the handler sees 1 on the first reply.
        /// </summary>
        private void CheckUnlinkStatus()
        {
            this.unlinkStatusChecks++;
			Logger.Writeline("Sending unlinkstatuscheck request");
            dmsHttpService.CheckUnlinkDeviceStatus(this.unlinkDevice.Id, this.talbetorService.SessionId, HandleCheckUnlinkStatusResult);
        }

        /// <summary>
        /// Decides whether to stop or poll again. SUCCESS refreshes the land lines and reports
        /// success. FAILURE with ERROR_CREDENTIALS stops at once. Any other reply, including an
        /// HTTP failure, is retried up to the 10th check: checks 1 to 9 reschedule, and the reply
        /// to the 10th is passed to the callback.
        /// </summary>
        private void HandleCheckUnlinkStatusResult(DMSHTTPResponse<DMSResponse> response)
        {
            var result = new DMSProvisioningResponse();
            result.Status = response.HttpStatus;
            result.StatusCode = response.StatusCode;

			if (response.HttpStatus == ResponseStatus.SUCCESS) {
				result.ErrorDescription = response.DMSResponse.GetAcknowledgement ().ErrorDescription;
				result.ErrorCode = response.DMSResponse.GetAcknowledgement ().ErrorCode;

				if (response.DMSResponse.GetAcknowledgement ().Result == "SUCCESS") {
					result.Status = ResponseStatus.SUCCESS;
					// Refreshes the server data with a null callback, so the new line list is
					// built but not delivered; the caller receives only the unlink result.
					this.FetchFixedLandLines (null);
					this.unlinkDeviceCallback (result);
				} else if (response.DMSResponse.GetAcknowledgement ().Result == "FAILURE") {
					result.Status = ResponseStatus.ERROR;
					// Credential errors are matched on ErrorDescription here, while registration
					// polling matches them on ErrorCode.
					if (response.DMSResponse.GetAcknowledgement ().ErrorDescription == "ERROR_CREDENTIALS") {
                        this.unlinkDeviceCallback(result);
					} else {
                        // Polling ends at exactly 10. The counter is reset in UnlinkDevice and
                        // incremented once per check, so at most 10 status requests go out, with
                        // 10 pauses of 5 seconds, about 50 seconds in all.
                        if (this.unlinkStatusChecks == 10)
                        {
                            this.unlinkDeviceCallback(result);
                        }
                        else
                        {
                            this.StartNewUnlinkStatusCheck();
                        }
					}
				}
				else {
                    // Results other than SUCCESS or FAILURE count as still in progress and are
                    // retried under the same limit.
                    if (this.unlinkStatusChecks == 10)
                    {
                        this.unlinkDeviceCallback(result);
                    }
                    else
                    {
                        this.StartNewUnlinkStatusCheck();
                    }
				}
			}
			else {
				// An HTTP failure is also retried; if it ends the polling, the result carries the
				// HTTP status.
				if (this.unlinkStatusChecks == 10)
				{
					this.unlinkDeviceCallback(result);
				}
				else
				{
					this.StartNewUnlinkStatusCheck();
				}
			}
        }

		private void StartNewUnlinkStatusCheck()
		{
			// The 5-second wait happens on a thread-pool thread, so the calling thread is not
			// blocked and the next check is sent from the pool thread.
			ThreadPool.QueueUserWorkItem((object obj) =>
			{
				Thread.Sleep(5000);
				this.CheckUnlinkStatus();
			});
		}

        /// <summary>
        /// Links the device.
        /// </summary>
        /// <param name="phoneNumber">Phone number.</param>
        /// <param name="smsCode">Sms code.</param>
        /// <param name="selectedLandLine">Selected land line.</param>
        /// <param name="callback">Callback.</param>
		public void LinkDevice(string phoneNumber, string smsCode, FixedLandLine selectedLandLine, Action<LinkDeviceResponse> callback)
        {
            // Reset the poll counter and store the callback and line; CheckRegisterStatus reads
            // selectedLandLine on every poll.
            this.registerStatusChecks = 0;
			this.linkDeviceCallback = callback;
			this.selectedLandLine = selectedLandLine;

			// The activation order takes this device's Id and type name from talbetorService,
			// whereas unlink takes them from the Device passed in.
			var input = VOIPOrderInput.Instantiate();
			input.VOIPOrderAction = "ACTIVATE_VOIP_SERVICE";
			input.VOIPServiceProvisioningInput.VOIPServiceModification.MSISDN = phoneNumber;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.Language = this.talbetorService.Language;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.RelatedFixedLineModification.PhoneNumberId = selectedLandLine.Number;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.VOIPDeviceModification.VOIPDeviceId = this.talbetorService.DeviceId;
			input.VOIPServiceProvisioningInput.VOIPServiceModification.VOIPDeviceModification.VOIPDeviceTypeName = this.talbetorService.DeviceTypeName;

			Logger.Writeline("Sending bindfixednumber request");
            // The phone number and line number are sent both as separate arguments and inside the
            // order; smsCode is passed on unchanged.
            dmsHttpService.BindFixedNumber(this.talbetorService.DeviceId, this.talbetorService.SessionId, this.talbetorService.AppVersion, this.talbetorService.Brand, this.talbetorService.Model, this.talbetorService.OsVersion, this.talbetorService.TCVersion, phoneNumber, smsCode, selectedLandLine.Number, this.talbetorService.Language, input, HandleBindFixedNumberResult);
        }

        /// <summary>
        /// Second step of linking. An accepted bind stores the auth password and starts
        /// registration polling at once, without the pause used before later polls. A rejected bind
        /// or an HTTP failure is reported immediately.
        /// </summary>
        private void HandleBindFixedNumberResult(DMSHTTPResponse<BindFixedNumberResponse> response)
        {
			var result = new LinkDeviceResponse ();
			result.Status = response.HttpStatus;
			result.StatusCode = response.StatusCode;

			Logger.Writeline ("Received bindfixednumber httpstatus: " + response.HttpStatus);
			if (response.HttpStatus == ResponseStatus.SUCCESS) {
				Logger.Writeline ("Received bindfixednumber status: " + response.DMSResponse.GetAcknowledgement ().Result + "/" + response.DMSResponse.GetAcknowledgement ().ErrorCode + "/" + response.DMSResponse.GetAcknowledgement ().ErrorDescription);
				result.ErrorDescription = response.DMSResponse.GetAcknowledgement ().ErrorDescription;
				result.ErrorCode = response.DMSResponse.GetAcknowledgement ().ErrorCode;
				if (response.DMSResponse.GetAcknowledgement ().Result == "SUCCESS") {
					// Stored before polling starts because CheckRegisterStatus sends it with every
					// request.
					this.authPassword = response.DMSResponse.Acknowledgement.AuthPassword;
					Logger.Writeline ("Received bindfixednumber authpassword");
					// The start time is stamped before the first check so the 5-minute limit
					// counts from here.
					this.CheckRegisterStatusStartedAt = DateTime.Now;
					this.CheckRegisterStatus ();
				}
				else {
					result.Status = ResponseStatus.ERROR;
					this.linkDeviceCallback (result);
				}
			} else {
				this.linkDeviceCallback (result);
			}
        }

        /// <summary>
        /// Public, but it relies on LinkDevice and a successful bind having set selectedLandLine,
        /// authPassword and the start time; every call counts toward the 150-check limit.
        /// </summary>
        public void CheckRegisterStatus()
        {
            this.registerStatusChecks++;

			Logger.Writeline("Sending checkregisterstatus request");
            // Sends talbetorService.MSISDN, not the phoneNumber that was passed to LinkDevice.
            dmsHttpService.CheckRegisterStatus(this.talbetorService.DeviceId, this.authPassword, this.talbetorService.MSISDN, selectedLandLine.Number, HandleCheckRegisterStatusResult);
        }

        /// <summary>
        /// Only an active or suspended account, or a credential failure, ends polling early.
        /// PENDING, unknown statuses, other failures and HTTP errors all fall through to the
        /// timeout check below.
        /// </summary>
        private void HandleCheckRegisterStatusResult(DMSHTTPResponse<CheckRegisterStatusResponse> response)
        {
            var result = new LinkDeviceResponse();
            result.Status = response.HttpStatus;
            result.StatusCode = response.StatusCode;

            if (response.HttpStatus == ResponseStatus.SUCCESS)
            {
                result.ErrorDescription = response.DMSResponse.GetAcknowledgement().ErrorDescription;
                result.ErrorCode = response.DMSResponse.GetAcknowledgement().ErrorCode;

                if (response.DMSResponse.GetAcknowledgement().Result == "SUCCESS")
                {
                    result.Status = ResponseStatus.SUCCESS;
					// Both SUSPEND and ACTIVE count as registered, and either one returns the IMS
					// account and password.
					if ((response.DMSResponse.Acknowledgement.Status == "SUSPEND") || (response.DMSResponse.Acknowledgement.Status == "ACTIVE"))
                    {
						result.ImsAccount = response.DMSResponse.Acknowledgement.imsAccount;
                        result.ImsPassword = response.DMSResponse.Acknowledgement.imsPassword;
						Logger.Writeline("Received imsaccount and password");
						result.Status = ResponseStatus.SUCCESS;
						this.linkDeviceCallback (result);
						return;
                    }
                    else if (response.DMSResponse.Acknowledgement.Status == "PENDING")
                    {
						// PENDING gets nothing beyond this log line; it reaches the retry decision
						// like any other unfinished reply.
						Logger.Writeline("Received pending status check, retrying");
                    }
                }
                else if (response.DMSResponse.GetAcknowledgement().Result == "FAILURE")
                {
                    result.Status = ResponseStatus.ERROR;
                    // ErrorCode, not ErrorDescription, is compared here.
                    if (response.DMSResponse.GetAcknowledgement().ErrorCode == "ERROR_CREDENTIALS") {
                        this.linkDeviceCallback(result);
                        return;
                    }
                    else {
						Logger.Writeline("Received checkregisterstatus: " + response.DMSResponse.Acknowledgement.ErrorCode + " / " + response.DMSResponse.Acknowledgement.ErrorDescription);
                    }
                }
            }

            //check for timeout

			if (this.registerStatusChecks >= 150 || this.CheckRegisterStatusStartedAt.AddMinutes(5) < DateTime.Now)
            {
                // Either limit ends polling: 150 checks, or 5 minutes after
                // CheckRegisterStatusStartedAt. With 2-second pauses, 150 checks include 149
                // pauses, about 298 s before request time, so request time decides which limit is
                // hit first. The TIMEOUT code replaces any earlier ErrorCode.
                result.Status = ResponseStatus.TIMEOUT;
				result.ErrorCode = "TIMEOUT";
				this.linkDeviceCallback(result);
            }
			else {
				// Any reply not settled above schedules another check after 2 seconds.
				this.StartNewCheckRegisterStatusCheck();
			}
        }

		/// <summary>
		/// Same pattern as the unlink poll, but with a 2-second pause.
		/// </summary>
		private void StartNewCheckRegisterStatusCheck()
		{
			ThreadPool.QueueUserWorkItem((object obj) =>
			{
				Thread.Sleep(2000);
				this.CheckRegisterStatus();
			});
		}


        /// <summary>
        /// Requests the sms code.
        /// </summary>
        /// <param name="phoneNumber">Phone number.</param>
        /// <param name="selectedLandLine">Selected land line.</param>
        /// <param name="callback">Callback.</param>
		public void RequestSmsCode(string phoneNumber, FixedLandLine selectedLandLine, Action<DMSProvisioningResponse> callback)
		{
			// The stored callback is invoked without a null check, so a non-null callback is
			// needed.
			this.smsRequestCallback = callback;
			
            Logger.Writeline ("Sending smsCode request");
			this.dmsHttpService.SendSMSCode(this.talbetorService.DeviceId, this.talbetorService.SessionId, phoneNumber, selectedLandLine.Number, HandleRequestSmsCodeResult);
		}

        /// <summary>
        /// When the HTTP request fails, Status stays the HTTP status. Otherwise the acknowledgement
        /// sets SUCCESS or ERROR, and the error fields are copied in either case.
        /// </summary>
        private void HandleRequestSmsCodeResult(DMSHTTPResponse<DMSResponse> response)
        {
			var result = new DMSProvisioningResponse ();
			result.Status = response.HttpStatus;
			result.StatusCode = response.StatusCode;

			Logger.Writeline ("Received smsCode httpstatus: " + response.HttpStatus);
			if (response.HttpStatus == ResponseStatus.SUCCESS) {
				result.ErrorDescription = response.DMSResponse.GetAcknowledgement().ErrorDescription;
				result.ErrorCode = response.DMSResponse.GetAcknowledgement().ErrorCode;
				Logger.Writeline ("Received smsCode status: " + response.DMSResponse.GetAcknowledgement ().Result + "/" + response.DMSResponse.GetAcknowledgement().ErrorCode);

				if (response.DMSResponse.GetAcknowledgement().Result == "SUCCESS") {
					result.Status = ResponseStatus.SUCCESS;
				}
				else {
					result.Status = ResponseStatus.ERROR;
				}
			}

			this.smsRequestCallback (result);
		}

        /// <summary>
        /// Updates the special number list.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void UpdateSpecialNumberList(Action<SpecialNumberResponse> callback)
        {
            this.specialNumberCallback = callback;
            Logger.Writeline ("Sending specialnumber request");
            // Authenticates with the IMS account and password currently held by talbetorService.
            dmsHttpService.GetSpecialNumberList(this.talbetorService.ImsAccount, this.talbetorService.ImsPassword, HandleSpecialNumberListResult);
        }

        /// <summary>
        /// SpecialNumbers is set only on a SUCCESS acknowledgement. Status is never changed from
        /// the HTTP status, so an HTTP success with a non-SUCCESS result still reports SUCCESS,
        /// with no numbers.
        /// </summary>
        private void HandleSpecialNumberListResult(DMSHTTPResponse<SpecialNumberListResponse> response) {
            var result = new SpecialNumberResponse();
            result.Status = response.HttpStatus;
            result.StatusCode = response.StatusCode;

            Logger.Writeline ("Received specialNumberlist httpstatus: " + response.HttpStatus);
            if (response.HttpStatus == ResponseStatus.SUCCESS)
            {
                result.ErrorDescription = response.DMSResponse.GetAcknowledgement().ErrorDescription;
                result.ErrorCode = response.DMSResponse.GetAcknowledgement().ErrorCode;
                Logger.Writeline ("Received specialNumberlist status: " + response.DMSResponse.GetAcknowledgement().Result + "/" + response.DMSResponse.GetAcknowledgement().ErrorCode);

                if (response.DMSResponse.GetAcknowledgement().Result == "SUCCESS")
                {
					result.SpecialNumbers = response.DMSResponse.SpecialNumbers;
                }
            }

            this.specialNumberCallback(result); 
        }

        /// <summary>
        /// Checks the device status.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void CheckDeviceStatus(Action<DeviceStatusResponse> callback)
        {
            this.checkDeviceStatusCallback = callback;

            dmsHttpService.CheckDeviceStatus(this.talbetorService.DeviceId, this.talbetorService.ImsAccount, this.talbetorService.ImsPassword, this.talbetorService.TCVersion, this.talbetorService.AppVersion, HandleCheckDeviceStatusResult);
        }

        /// <summary>
        /// Maps the acknowledgement to an account state: "ACTIVE" gives ACTIVE, and any other
        /// status, null included, gives SUSPENDED. A non-SUCCESS result sets FAIL instead of the
        /// ERROR used by the other handlers and leaves AccountStatus unset.
        /// </summary>
        private void HandleCheckDeviceStatusResult(DMSHTTPResponse<CheckDeviceStatusResponse> response)
        {
            var result = new DeviceStatusResponse();
            result.Status = response.HttpStatus;
            result.StatusCode = response.StatusCode;

            Logger.Writeline ("Received checkdevice httpstatus: " + response.HttpStatus);
            if (response.HttpStatus == ResponseStatus.SUCCESS)
            {
                result.ErrorDescription = response.DMSResponse.GetAcknowledgement().ErrorDescription;
                result.ErrorCode = response.DMSResponse.GetAcknowledgement().ErrorCode;
                Logger.Writeline ("Received checkdevice status: " + response.DMSResponse.GetAcknowledgement().Result + "/" + response.DMSResponse.GetAcknowledgement().ErrorCode);

                if (response.DMSResponse.GetAcknowledgement().Result == "SUCCESS")
				{
					Logger.Writeline ("Received checkdevice accountstatus: " + response.DMSResponse.Acknowledgement.Status);
                    if (response.DMSResponse.Acknowledgement.Status == "ACTIVE")
                    {
                        result.AccountStatus = AccountStatus.ACTIVE;
                    }
                    else
                    {
                        result.AccountStatus = AccountStatus.SUSPENDED;
                    }
                }
                else
                {
                    result.Status = ResponseStatus.FAIL;
                }
            }

            this.checkDeviceStatusCallback(result);
        }

		/// <summary>
		/// The credentials and language come from the caller rather than from talbetorService.
		/// </summary>
		public void UpdateTermsAndConditions(string imsAccount, string imsPassword, string language, Action<string> callback)
		{
			this.tcCallback = callback;
			Logger.Writeline ("Getting new Terms and conditions for language " + language);
			this.dmsHttpService.GetTCFile(language, imsAccount, imsPassword, HandleTermsAndConditionsResult);
		}

		/// <summary>
		/// On an HTTP success, response.Response goes to the callback without the acknowledgement
		/// being read; any HTTP failure gives null.
		/// </summary>
		private void HandleTermsAndConditionsResult(DMSHTTPResponse<DMSResponse> response)
		{
			if (response.HttpStatus == ResponseStatus.SUCCESS) {
				Logger.Writeline ("Received new Terms and conditions");
				this.tcCallback (response.Response);
			} else {
				Logger.Writeline("Failed to get new Terms and conditions");
				this.tcCallback (null);

			}
		}

        /// <summary>
        /// Sends the call Q os information.
        /// </summary>
        /// <param name="report">Report.</param>
        /// <param name="callback">Callback.</param>
		public void SendCallQoSInformation(CallQoSInformation report, Action<bool> callback)
        {
            this.qosCallback = callback;
            // Logs the destination, start time, duration and cause to the console rather than
            // through Logger.
            Console.WriteLine("Sending reportqosinformation Callee: " + report.Destination + ", CallStartTime: " + report.StartTime + ", Duration: " + report.Duration + ", Cause: " + report.Cause);
            // The report carries the MSISDN and fixed number from talbetorService along with the
            // IMS credentials.
            dmsHttpService.ReportQoSInformation(this.talbetorService.DeviceId, this.talbetorService.ImsAccount, this.talbetorService.ImsPassword, this.talbetorService.AppVersion, this.talbetorService.Brand, this.talbetorService.Model, this.talbetorService.OsVersion, this.talbetorService.TCVersion, this.talbetorService.MSISDN, this.talbetorService.FixedPhoneNumber, report, HandleReportQoSInformationResult);
        }

        /// <summary>
        /// true means only that the HTTP request succeeded; the acknowledgement result is logged
        /// but not checked, and the callback runs before that log line.
        /// </summary>
        private void HandleReportQoSInformationResult(DMSHTTPResponse<DMSResponse> response)
        {
            Console.WriteLine("Received reportqosinformation httpstatus: " + response.HttpStatus);
            if (response.HttpStatus == ResponseStatus.SUCCESS)
            {
                this.qosCallback (true);
                Console.WriteLine("Received reportqosinformation dmsresponse: " + response.DMSResponse.Acknowledgement.Result + "/" + response.DMSResponse.Acknowledgement.ErrorCode);
            }
            else {
                this.qosCallback(false);
            }
        }
		#endregion
	}
}
