using System;
namespace SpreaderToolbox.Models.Intern
{
    /// <summary>
    /// class, saves information about the current session of the app
    /// </summary>
    public class Session
    {
        /// <summary>
        /// A new session has a null userId and DateTime.MinValue as lastLogin.
        /// </summary>
        public string userId { get; set; }
        public DateTime lastLogin { get; set; }
        public Session()
        {
        }
    }
}
