// Stand-in for the VoIP SDK's com.galvorio.rcs.log.LogApi: uploads the SDK's log to the operator (the upload is
// recorded in GalvorioStub.Sdk.LogUploads) and tells the result by com.galvorio.rcs.log.UPLOAD_RESULT
// (upload_result 900 success, 1 failed when not registered or "sdk.logUpload" is "failed", 2 when it is "timeout").
using Android.Content;
using GalvorioStub;

namespace Com.Galvorio.Rcs.Log
{
    public static class LogApi
    {
        public static void Init(Context context)
        {
            Sdk.Context = context;
        }

        /// <summary>Keeps the log of the last run for the next upload.</summary>
        public static void CopyLastLog()
        {
        }

        public static void UploadLog(int maxSize)
        {
            string outcome = Sdk.Field("logUpload");
            int result = Sdk.LoggedInAccount == null || outcome == "failed" ? 1 : outcome == "timeout" ? 2 : 900;
            if (result == 900)
            {
                lock (Sdk.LogUploads)
                {
                    Sdk.LogUploads.Add(maxSize);
                }
            }
            Sdk.Post(Sdk.LoginDelay, () =>
            {
                var intent = new Intent("com.galvorio.rcs.log.UPLOAD_RESULT");
                intent.PutExtra("upload_result", result);
                Sdk.Broadcast(intent);
            });
        }
    }
}
