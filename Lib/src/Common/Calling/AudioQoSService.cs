/*
 * Collects audio quality reports during a call, grades each one, and builds a per-call report that
 * is stored and later sent through dmsService. The constructor registers HandleQualityResponse and
 * HandleCallStatusChanged with galvorioSDK. StartCall has to run before each call, because it
 * resets the report, the logs and the worst/last values that both handlers and StopCall share.
 * Each quality report updates those values and, if SetCallback was given a handler, passes it an
 * AudioQoSResult. StopCall, SetCause and RateCall save the report, and SendAllCallReports sends
 * stored reports one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Enums;
using Lib.Common.Provisioning;
using Lib.Common.Settings;

namespace Lib.Common.Calling
{
    public class AudioQoSService : IAudioQoSService
    {

        /// <summary>
        /// Report for the current call. StartCall replaces it, and HandleCallStatusChanged and
        /// HandoverInitiated write times into it.
        /// </summary>
        public CallQoSInformation CallReport { get; private set; }

        private IGalvorioSDK galvorioSDK;
        private IDatabaseManager databaseManager;
        private IWifiHelper wifiHelper;
        private IDMSService dmsService;

        /// <summary>
        /// Highest jitter, delay and packet loss seen since StartCall, plus the values from the
        /// latest counted report. StopCall writes them into the report strings.
        /// </summary>
        private int worstPacketLoss;
        private int worstDelay;
        private int worstJitter;
        private int lastPacketLoss;
        private int lastDelay;
        private int lastJitter;

        private Action<AudioQoSResult> callback;

        private CallStatus lastCallStatus;
        /// <summary>
        /// Set when a call resumes from HOLD so that the next quality report's packet loss is left
        /// out of the statistics. The next report clears it.
        /// </summary>
        private bool ignoreFirstQosReport;

        /// <summary>
        /// Report currently being sent by SendAllCallReports. The send callback deletes this same
        /// row on success.
        /// </summary>
        private CallQoSInformation lastCallReport;

        /// <summary>
        /// One entry per quality report since StartCall, which StopCall averages. packetlossLog
        /// skips reports taken on hold or just after a resume, so it can be shorter than the other
        /// logs.
        /// </summary>
        private List<int> jitterLog;
        private List<int> delayLog;
        private List<int> packetlossLog;
        private List<int> wifiStrengthLog;

        /// <summary>
        /// Grading thresholds, which UpdateDMParameters can replace. Comparisons are strictly
        /// greater-than, so packet loss of exactly 3 still grades GOOD.
        /// </summary>
        private int tresholdPacketlossGood = 3;
        private int tresholdPacketlossAverage = 10;
        private int tresholdJitterGood = 300;
        private int tresholdJitterAverage = 500;
        private int tresholdDelayGood = 200;
        private int tresholdDelayAverage = 500;

        /// <summary>
        /// Any single metric above its handover threshold sets ShouldHandover, independent of the
        /// quality grade.
        /// </summary>
        private int tresholdHandoverPacketloss = 10;
        private int tresholdHandoverJitter = 500;
        private int tresholdHandoverDelay = 200;

        public AudioQoSService()
        {
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            databaseManager = IoC.Current.Resolve<IDatabaseManager>();
            wifiHelper = IoC.Current.Resolve<IWifiHelper>();
            dmsService = IoC.Current.Resolve<IDMSService>();

            galvorioSDK.RegisterCallQualityHandler(HandleQualityResponse);
            galvorioSDK.RegisterCallStatusCallback(HandleCallStatusChanged);

            jitterLog = new List<int>();
            delayLog = new List<int>();
            packetlossLog = new List<int>();
            wifiStrengthLog = new List<int>();

            CallReport = new CallQoSInformation();
        }

        private void HandleCallStatusChanged(CallStatusResponse response)
        {
            lastCallStatus = response.CurrentStatus;

            // different handling of packet loss when call is on hold to remain comparable 
            if (response.PreviousStatus == CallStatus.HOLD && response.CurrentStatus == CallStatus.CONNECTED)
            {
                ignoreFirstQosReport = true;
            }

            // set time of answer cause we dont know the time of alerting (i.e. incoming call)
            if (response.PreviousStatus == CallStatus.ALERTING && response.CurrentStatus == CallStatus.CONNECTED)
            {
                // AnswerTime is set only on the ALERTING to CONNECTED change; other paths to
                // CONNECTED leave it empty.
                CallReport.AnswerTime = GetFormattedDatetime();
            }
        }

        public void StartCall(string destination)
        {
            // A fresh report has Id 0, so the first save adds a new row instead of updating the
            // previous call's row.
            CallReport = new CallQoSInformation();
            CallReport.Cause = "0";
            CallReport.Destination = destination;
            CallReport.StartTime = GetFormattedDatetime();
            CallReport.WifiSSID = wifiHelper.CurrentSSID;

            // New lists replace the old ones, so samples from the previous call do not reach this
            // call's averages.
            jitterLog = new List<int>();
            delayLog = new List<int>();
            packetlossLog = new List<int>();
            wifiStrengthLog = new List<int>();
            lastDelay = 0;
            lastJitter = 0;
            lastPacketLoss = 0;
            worstDelay = 0;
            worstJitter = 0;
            worstPacketLoss = 0;
        }

        private void HandleQualityResponse(CallQualityResponse response)
        {
            Logger.Writeline("Received audioqos report: Delay: " + response.Delay + ", Jitter: " + response.Jitter + ", Packetloss: " + response.Packetloss);

            // Jitter and delay are recorded for every report, even on hold; only packet loss is
            // gated below.
            lastJitter = response.Jitter;
            lastDelay = response.Delay;

            if (response.Jitter > worstJitter)
            {
                worstJitter = response.Jitter;
            }

            if (response.Delay > worstDelay)
            {
                worstDelay = response.Delay;
            }

            jitterLog.Add(response.Jitter);
            delayLog.Add(response.Delay);
            // Wi-Fi strength is sampled from wifiHelper when each report arrives, not taken from
            // the report.
            wifiStrengthLog.Add(wifiHelper.CurrentWifiStrength);

            // While on HOLD, or for the first report after a resume, packet loss is not logged and
            // does not change the last or worst value. The flag is cleared by the next report
            // through the else branch.
            if (lastCallStatus != CallStatus.HOLD && !ignoreFirstQosReport)
            {
                packetlossLog.Add(response.Packetloss);
                lastPacketLoss = response.Packetloss;

                if (response.Packetloss > worstPacketLoss)
                {
                    worstPacketLoss = response.Packetloss;
                }
            }
            else if (ignoreFirstQosReport == true)
            {
                ignoreFirstQosReport = false;
            }

            AudioQoSResult result = new AudioQoSResult();
            // Grading uses this report's raw values, including packet loss that was kept out of
            // the logs. Example: jitter 350, delay 100 and loss 2 exceed only the GOOD jitter
            // limit of 300, not 500, so the result is MEDIOCRE.
            NetworkQuality quality = NetworkQuality.GOOD;

            if (response.Jitter > tresholdJitterGood
                || response.Packetloss > tresholdPacketlossGood
                || response.Delay > tresholdDelayGood)
            {
                quality = NetworkQuality.MEDIOCRE;
            }

            // This check runs after the MEDIOCRE test, so BAD overrides it whenever any metric is
            // past its average limit.
            if (response.Jitter > tresholdJitterAverage
                || response.Packetloss > tresholdPacketlossAverage
                || response.Delay > tresholdDelayAverage)
            {
                quality = NetworkQuality.BAD;
            }
            result.Quality = quality;

            // With the defaults, delay 250, jitter 100 and loss 0 grade MEDIOCRE yet still set
            // ShouldHandover. The handover delay limit of 200 is lower than the BAD limit of 500.
            if (response.Delay > tresholdHandoverDelay
                || response.Jitter > tresholdHandoverJitter
                || response.Packetloss > tresholdHandoverPacketloss)
            {
                result.ShouldHandover = true;
            }

            // With no callback registered, the result is dropped.
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// A parameter that is missing or not numeric keeps its current threshold.
        /// </summary>
        public void UpdateDMParameters()
        {
            int value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_GOOD_PKTLOSS), out value)) tresholdPacketlossGood = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_AVERAGE_PKTLOSS), out value)) tresholdPacketlossAverage = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_GOOD_JITTER), out value)) tresholdJitterGood = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_AVERAGE_JITTER), out value)) tresholdJitterAverage = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_GOOD_DELAY), out value)) tresholdDelayGood = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_AVERAGE_DELAY), out value)) tresholdDelayAverage = value;

            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_HANDOVER_PKTLOSS), out value)) tresholdHandoverPacketloss = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_HANDOVER_JITTER), out value)) tresholdHandoverJitter = value;
            if (int.TryParse(galvorioSDK.GetDMParameter(Constants.DM_QOS_HANDOVER_DELAY), out value)) tresholdHandoverDelay = value;
        }

        public void SetCallback(Action<AudioQoSResult> callback)
        {
            this.callback = callback;
        }

        public void StopCall(int duration)
        {
            // Averages are truncated by the int cast. Jitter reports of 100, 150 and 155 give avr
            // 135, producing avr:135;wst:155;lst:155. A metric with no entries leaves its report
            // field unchanged.
            CallReport.Duration = duration.ToString();
            CallReport.EndTime = GetFormattedDatetime();
            if(jitterLog.Count > 0) CallReport.Jitter = "avr:" + ((int)jitterLog.Average()).ToString() + ";wst:" + worstJitter + ";lst:" + lastJitter;
            if(delayLog.Count > 0) CallReport.Delay = "avr:" + ((int)delayLog.Average()).ToString() + ";wst:" + worstDelay + ";lst:" + lastDelay;
            if(packetlossLog.Count > 0) CallReport.Packetloss = "avr:" + ((int)packetlossLog.Average()).ToString() + ";wst:" + worstPacketLoss + ";lst:" + lastPacketLoss;
            // Wi-Fi strength is stored as an average only, with a dBm suffix.
            if(wifiStrengthLog.Count > 0) CallReport.WifiStrength = ((int)wifiStrengthLog.Average()).ToString() + " dBm";
            SaveCallReport();
        }

        public void SendAllCallReports()
        {
            // Only the first stored report is sent. On success the callback deletes it and calls
            // this method again, so reports go out one by one until the table is empty. A send
            // that returns false leaves the rest for a later call.
            lastCallReport = databaseManager.Query<CallQoSInformation>().FirstOrDefault();
            if (lastCallReport != null)
            {
                dmsService.SendCallQoSInformation(lastCallReport, HandleSendCallQosInformationResult);
            }
        }

        public void RateCall(CallRating rating)
        {
            // Stores the rating as the enum's numeric value, then saves and starts sending, so the
            // current report goes out along with any older ones.
            CallReport.CallRating = ((int)rating).ToString();
            SaveCallReport();
            SendAllCallReports();
        }

        private void HandleSendCallQosInformationResult(bool result)
        {
            if (result)
            {
                if (lastCallReport != null)
                {
                    databaseManager.Delete(lastCallReport);
                }
                SendAllCallReports();
            }
        }

        public void SetCause(string cause)
        {
            CallReport.Cause = cause;
            SaveCallReport();
        }

        private void SaveCallReport()
        {
            // CreateTable runs before every write so that saving works on a first run. An Id of 0
            // marks a report that is not yet stored, so it is added; any other Id updates the
            // existing row.
            databaseManager.CreateTable<CallQoSInformation>();
            if (CallReport.Id == 0)
            {
                databaseManager.Add(CallReport);
            }
            else
            {
                databaseManager.Update(CallReport);
            }
        }

        private string GetFormattedDatetime()
        {
            // Converts the current UTC time to Europe/Berlin local time. The "u" format appends a
            // Z, which is removed because the value is no longer UTC, leaving yyyy-MM-dd HH:mm:ss.
            return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Europe/Berlin").ToString("u").Replace("Z", "");
        }

        public void HandoverInitiated()
        {
            // Only sets the time; it is stored by the next SaveCallReport.
            CallReport.HandoverTime = GetFormattedDatetime();
        }
    }

    /// <summary>
    /// Per-call record, stored as a database row and serialised to JSON. Id is the auto-increment
    /// key and is left out of JSON. All values are strings, with the metrics in the avr/wst/lst
    /// form built by StopCall.
    /// </summary>
    public class CallQoSInformation
    {
        [Newtonsoft.Json.JsonIgnore]
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public string Destination { get; set; }
        public string Cause { get; set; }
        public string StartTime { get; set; }
        public string AnswerTime { get; set; }
        public string EndTime { get; set; }
        public string HandoverTime { get; set; }
        public string Duration { get; set; }
        public string Packetloss { get; set; }
        public string Delay { get; set; }
        public string Jitter { get; set; }
        public string CallRating { get; set; }
        public string WifiSSID { get; set; }
        public string WifiStrength { get; set; }

        public void ToUrlParameters()
        {
        }
    }

    /// <summary>
    /// Passed to the SetCallback handler after each quality report.
    /// </summary>
    public class AudioQoSResult
    {
        public NetworkQuality Quality { get; set; }
        public bool ShouldHandover { get; set; }
    }
}
