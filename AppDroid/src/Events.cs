namespace App.Droid
{
    /// <summary>
    /// Broadcast actions of the app's own.
    /// </summary>
    public static class Events
    {
        /// <summary>
        /// Sent by the ongoing-call notification's end-call action; DisconnectCallReceiver listens
        /// for it.
        /// </summary>
        public const string DisconnectCall = "be.dalrevel.talbetor.DISCONNECT_CALL";
    }
}
