/*
 * Converts call status broadcasts for the current session into CallStatusResponse objects and
 * hands them to registered callbacks. AndroidGalvorioSDK sets CallSession when a call starts;
 * broadcasts carrying any other session, or arriving before a session is set, are dropped.
 */
using Android.Content;
using Com.Galvorio.Rcs.Call;
using Lib.Common;

namespace Lib.Droid
{
    class CallStatusReceiver : AndroidCallbackReceiver<CallStatusResponse>
    {
        public CallSession CallSession {get;set;}
        public override void OnReceive(Context context, Intent intent)
        {
			// Matching uses the SDK session's Equals, so a broadcast with no session is dropped as
			// well.
			CallSession callSession = (CallSession)intent.GetSerializableExtra("call_session");
			if (CallSession == null || !CallSession.Equals(callSession))
                // session is not for us
                return; 

			CallStatusResponse statusResponse = new CallStatusResponse();
			statusResponse.SipCause = callSession.SipCause;
			statusResponse.SipStatus = callSession.SipStatusCode;
			// Missing status extras default to 0, which maps to IDLE.
			int newStatusInt = intent.GetIntExtra("new_status", 0);
			int oldStatusInt = intent.GetIntExtra("old_status", 0);
			statusResponse.CurrentStatus = MapStatusToEnum(newStatusInt);
			statusResponse.PreviousStatus = MapStatusToEnum(oldStatusInt);

			PostCallbacks(statusResponse);
		}

		/// <summary>
		/// Translates SDK status codes, e.g. 4 gives CONNECTED (equal to TALKING) and 1 gives
		/// OUTGOING, while unlisted codes such as 8 give UNKNOWN; CONNECTING is never produced
		/// here.
		/// </summary>
		private Common.CallStatus MapStatusToEnum(int value)
		{
			var status = Common.CallStatus.UNKNOWN;
			switch (value)
			{
				case 4:
					status = Common.CallStatus.CONNECTED;
					break;
				case 0:
					status = Common.CallStatus.IDLE;
					break;
				case 6:
					status = Common.CallStatus.HELD;
					break;
				case 5:
					status = Common.CallStatus.HOLD;
					break;
				case 2:
					status = Common.CallStatus.INCOMING;
					break;
				case 3:
					status = Common.CallStatus.ALERTING;
					break;
				case 7:
					status = Common.CallStatus.FORWARDED;
					break;
				case 1:
					status = Common.CallStatus.OUTGOING;
					break;
			}
			return status;
		}
	}
}
