// Stand-in for the VoIP SDK's com.galvorio.rcs.call.CallSession: one audio call through the IMS network stand-in.
// Status codes as broadcast: 0 idle, 1 outgoing, 3 alerting, 4 connected, 5 hold. The callee's answer comes from
// "sdk.callees" (busy: 486, unknown: 404, noanswer: keeps ringing); a connected call reports its QoS periodically.
using System;
using System.Threading;
using Android.Content;
using GalvorioStub;

namespace Com.Galvorio.Rcs.Call
{
    public class CallSession : global::Java.Lang.Object, global::Java.IO.ISerializable
    {
        static long lastId;

        readonly long id;
        readonly string number;
        int status;
        /// <summary>Set when the call goes idle (ended by either side, also before it was dialled): no step moves it again.</summary>
        bool ended;
        AudioQosInfo audioQos;

        internal CallSession(string number)
        {
            id = Interlocked.Increment(ref lastId);
            this.number = number;
        }

        public int ErrCode { get; internal set; }
        public int SipCause { get; private set; }
        public int SipStatusCode { get; private set; }
        public bool Muted { get; private set; }

        public bool IsAbleToHold
        {
            get { return status == 4; }
        }

        public bool IsAbleToUnhold
        {
            get { return status == 5; }
        }

        /// <summary>The number to hand the call over to a mobile call, while connected.</summary>
        public string FeatureCapsUri
        {
            get
            {
                string handover = Sdk.Field("handoverNumber");
                return status >= 4 && handover != null ? "tel:" + handover : null;
            }
        }

        /// <summary>The last QoS report of the call, null before the first.</summary>
        public AudioQosInfo AudioQos
        {
            get { return audioQos; }
        }

        internal void Dial()
        {
            string callee = Sdk.Callee(number);
            Step(Sdk.DialDelay, () => status == 0, 1, 0);
            if (callee == "busy" || callee == "unknown")
            {
                Step(Sdk.DialDelay + Sdk.RingDelay, () => status == 1, 0, callee == "busy" ? 486 : 404);
                return;
            }
            Step(Sdk.DialDelay + Sdk.RingDelay, () => status == 1, 3, 0);
            if (callee != "noanswer")
            {
                Step(Sdk.DialDelay + Sdk.RingDelay + Sdk.AnswerDelay, () => status == 3, 4, 0);
            }
        }

        /// <summary>Moves the call to a new status on the main looper, when it still is where the step expects.</summary>
        void Step(int delay, Func<bool> expected, int newStatus, int sipCode)
        {
            Sdk.Post(delay, () =>
            {
                lock (this)
                {
                    if (ended || !expected())
                    {
                        return;
                    }
                    Change(newStatus, sipCode);
                }
            });
        }

        void Change(int newStatus, int sipCode)
        {
            int oldStatus = status;
            status = newStatus;
            ended = newStatus == 0;
            if (newStatus == 0)
            {
                SipCause = sipCode;
                SipStatusCode = sipCode;
            }
            var intent = new Intent("com.galvorio.rcs.call.STATUS_CHANGED");
            intent.PutExtra("call_session", this);
            intent.PutExtra("new_status", newStatus);
            intent.PutExtra("old_status", oldStatus);
            Sdk.Broadcast(intent);
            if (newStatus == 4 && oldStatus == 3)
            {
                Sdk.Post(Sdk.QosInterval, ReportQos);
            }
        }

        void ReportQos()
        {
            lock (this)
            {
                if (status != 4 && status != 5)
                {
                    return;
                }
                audioQos = new AudioQosInfo
                {
                    Delay = Number("delay", 40),
                    Jitter = Number("jitter", 10),
                    LostRatio = Number("lostRatio", 0)
                };
            }
            Sdk.Broadcast(new Intent("com.galvorio.rcs.call.QOS_REPORT"));
            Sdk.Post(Sdk.QosInterval, ReportQos);
        }

        static int Number(string field, int fallback)
        {
            int value;
            return int.TryParse(Sdk.Field(field, "qos"), out value) ? value : fallback;
        }

        public void Mute()
        {
            Muted = true;
        }

        public void UnMute()
        {
            Muted = false;
        }

        public void Hold()
        {
            Step(0, () => status == 4, 5, 0);
        }

        public void UnHold()
        {
            Step(0, () => status == 5, 4, 0);
        }

        public void SendDtmf(string digit)
        {
            lock (this)
            {
                if (status == 4)
                {
                    lock (Sdk.SentDtmf)
                    {
                        Sdk.SentDtmf.Add(digit);
                    }
                }
            }
        }

        public void Terminate()
        {
            Step(0, () => true, 0, 0);
        }

        public override bool Equals(object obj)
        {
            var other = obj as CallSession;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }
}
