/*
 * Keeps one process-wide ICanClient: callers register an implementation through the lazily created
 * singleton, then fetch it; fetching before any registration throws.
 */
using System;

namespace ValreZo
{
    public class CanClientFactory
    {

        private static CanClientFactory instance;
        /// <summary>
        /// Volatile, so a client registered on one thread is seen by GetCanClient on other threads.
        /// </summary>
        private volatile ICanClient canClientInstance;

        private CanClientFactory()
        {

        }

        public static CanClientFactory Instance
        {
            get
            {
                return instance ?? (instance = new CanClientFactory());
            }
        }

        public ICanClient GetCanClient()
        {
            if (canClientInstance == null)
            {
                throw new InvalidOperationException("No CAN driver registered!");
            }
            return canClientInstance;
        }

        public void RegisterCanClientInstance(ICanClient canClient)
        {
            if (canClient == null)
            {
                throw new ArgumentNullException("canClient", "Argument canClient have to be an object!");
            }
            // A later registration replaces the earlier client.
            this.canClientInstance = canClient;
        }

    }

}
