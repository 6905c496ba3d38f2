/*
 * Stands in for the device-management service with canned responses shaped by MockBehavior
 * switches. Some methods call back at once on the caller's thread. Others queue a thread-pool work
 * item that sleeps one to three seconds before calling back, imitating network delay. No request
 * arguments are inspected; results depend only on MockBehavior and fixed data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lib.Common.Calling;
using Lib.Common.DMS;
using Lib.Common.Enums;
using Lib.Common.Helpers;
using Lib.Common.Provisioning;
using Lib.Common.Settings;

namespace Lib.Common.Mock
{
    public class MockDMSService : IDMSService
    {
        /// <summary>
        /// Calls back synchronously with an active account, whatever the settings.
        /// </summary>
        public void CheckDeviceStatus(Action<DeviceStatusResponse> callback)
        {
            var response = new DeviceStatusResponse
            {
                Status = ResponseStatus.SUCCESS,
                AccountStatus = AccountStatus.ACTIVE     
            };
            
            callback(response);
        }

        public void FetchFixedLandLines(Action<FixedLandLinesResponse> callback)
        {
            var response = new FixedLandLinesResponse
            {
                Status = ResponseStatus.SUCCESS,
                StatusCode = System.Net.HttpStatusCode.OK
            };

            var landlines = new List<FixedLandLine>();
            // With the flag off the response carries an empty list. With it on, the list holds one
            // line with free slots and no devices and one full line with four devices.
            if(MockBehavior.HasFreePhoneEurope) 
            {
                // Next(1, 5) excludes the upper bound, so the free line gets between 1 and 4
                // slots.
                var rnd = new Random();

                landlines.Add(new FixedLandLine{
                    AvailableSlots = rnd.Next(1, 5),
                    Number = "+3215123456", 
                    Devices = new List<Device>(){}
                });

                landlines.Add(new FixedLandLine{
                    AvailableSlots = 0,
                    Number = "+3216789012", 
                    Devices = new List<Device>(){
                        new Device(){
                            // The four devices share their identity fields and differ only in
                            // creation and modification times.
                            Id = "18bd7359c512b9dfa78a22b07d5b8423",
                            Name = "iPhone-6.1.3",
                            PhoneNumber = "+32470000000",
                            CreatedAt = DateTime.Now,
                            ModifiedAt = DateTime.Now
                        },
                        new Device(){
                            Id = "18bd7359c512b9dfa78a22b07d5b8423",
                            Name = "iPhone-6.1.3",
                            PhoneNumber = "+32470000000",
                            CreatedAt = DateTime.Now.AddDays(-15),
                            ModifiedAt = DateTime.Now.AddDays(-15)
                        },
                        new Device(){
                            Id = "18bd7359c512b9dfa78a22b07d5b8423",
                            Name = "iPhone-6.1.3",
                            PhoneNumber = "+32470000000",
                            CreatedAt = DateTime.Now.AddDays(-23),
                            ModifiedAt = DateTime.Now.AddDays(-23)
                        },
                        new Device(){
                            Id = "18bd7359c512b9dfa78a22b07d5b8423",
                            Name = "iPhone-6.1.3",
                            PhoneNumber = "+32470000000",
                            CreatedAt = DateTime.Now.AddDays(-17),
                            ModifiedAt = DateTime.Now.AddDays(-17)
                        }
                    }
                });
            }
            // The whole response, including the flag check, is built before queuing, so changing
            // MockBehavior during the 2-second delay does not affect this call.
            response.FixedLandLines = landlines;

            ThreadPool.QueueUserWorkItem(x => {
                Thread.Sleep(2000);
                callback(response);
            });
        }

        public void LinkDevice(string phoneNumber, string smsCode, FixedLandLine selectedLandLine, Action<LinkDeviceResponse> callback)
        {
            ThreadPool.QueueUserWorkItem(x => {

                // Built inside the work item, so status and error code are read from MockBehavior
                // when the item starts, not when LinkDevice is called. ImsPassword is encrypted as
                // in real responses, so DMSHelper.DecryptString turns it back into "test".
                var response = new LinkDeviceResponse()
                {
                    Status = MockBehavior.LinkDeviceResponseStatus,
                    ErrorCode = MockBehavior.LinkDeviceResponseErrorCode,
                    ImsAccount = "test",
                    ImsPassword = DMSHelper.EncryptString("test")
                };
                
                Thread.Sleep(3000);
                callback(response);
            });
        }
                

        /// <summary>
        /// Always succeeds after about one second, whatever number or line is passed.
        /// </summary>
        public void RequestSmsCode(string phoneNumber, FixedLandLine selectedLandLine, Action<DMSProvisioningResponse> callback)
        {
            ThreadPool.QueueUserWorkItem(x => {

                var response = new DMSProvisioningResponse()
                {
                    Status = ResponseStatus.SUCCESS
                };
                
                Thread.Sleep(1000);
                callback(response);
            });
        }

        /// <summary>
        /// Acknowledges the report synchronously without keeping it.
        /// </summary>
        public void SendCallQoSInformation(CallQoSInformation report, Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Always succeeds after about three seconds.
        /// </summary>
        public void UnlinkDevice(Device device, FixedLandLine landLine, Action<DMSProvisioningResponse> callback)
        {
            ThreadPool.QueueUserWorkItem(x => {

                var response = new DMSProvisioningResponse()
                {
                    Status = ResponseStatus.SUCCESS
                };
                
                Thread.Sleep(3000);
                callback(response);
            });
        }

        public void UpdateSpecialNumberList(Action<SpecialNumberResponse> callback)
        {
            // Four entries, one per CallNumberAction used here, each with a regex anchored to its
            // own number: "^555$" matches 555 but not 5550.
            var response = new SpecialNumberResponse()
            {
                Status = ResponseStatus.SUCCESS,
                SpecialNumbers = new List<SpecialNumber>()
                {
                    new SpecialNumber()
                    {
                        Id = 1,
                        Number = "555",
                        Action = CallNumberAction.CALL,
                        Regex = "^555$"
                    },
                    new SpecialNumber()
                    {
                        Id = 2,
                        Number = "666",
                        Action = CallNumberAction.CANCEL_POPUP,
                        Regex = "^666$"
                    },
                    new SpecialNumber()
                    {
                        Id = 3,
                        Number = "777",
                        Action = CallNumberAction.REDIRECT,
                        Regex = "^777$"
                    },
                    new SpecialNumber()
                    {
                        Id = 4,
                        Number = "888",
                        Action = CallNumberAction.REDIRECT_POPUP,
                        Regex = "^888$"
                    },
                }
            };            

            callback(response);
        }

        public void UpdateTermsAndConditions(string imsAccount, string imsPassword, string language, Action<string> callback)
        {
            // Ignores account, password and language.
            ThreadPool.QueueUserWorkItem(x => {

                Thread.Sleep(3000);
                // This will always return the same string.
                callback("TestTermsAndConditions"); 
            });
        }       

    }
}
