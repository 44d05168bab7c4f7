/*
 * Command and status strings for diary activation, updates, remote update requests and backend
 * storage results. The values are lowercase snake case and differ from the constant names in
 * places, so compare against the values.
 */
namespace SpreaderToolbox.MQTT.Diary
{
    public static class DiaryCommands
    {
        public const string ACTIVATE = "activate";
        public const string ACTIVATED_ON_SFU = "activated_on_sfu";
        public const string UPDATED = "updated";
        public const string UPDATE = "update";
        public const string ATTEMPTING_UPDATE = "attempting_update";
        public const string UPDATE_FAILED = "update_failed";

        public const string REMOTE_UPDATE_REQUEST = "remote_update_request";
        public const string REMOTE_UPDATE_REQUEST_FINISHED = "remote_update_request_finished";

        /// <summary>
        /// For example, DIARY_STORED_BACKEND holds "diary_stored_on_backend" and
        /// DIARY_ACTIVATED_OTHER_STORED_BACKEND drops "backend".
        /// </summary>
        public const string DIARY_STORED_BACKEND = "diary_stored_on_backend";
        public const string DIARY_ACTIVATED_BACKEND = "diary_activated_on_backend";
        public const string DIARY_ACTIVATED_NOT_STORED_BACKEND = "diary_activated_but_not_stored_on_backend";
        public const string DIARY_ACTIVATED_OTHER_STORED_BACKEND = "diary_activated_but_another_is_stored";
    }
}
