/*
 * Holds one realtime event as a tagged value: each constructor fixes the kind and stores at most
 * one payload, so readers check Type before using the matching getter.
 */
using System;

namespace Gs2.Realtime
{

    public class Event
    {

        private EventType type;
        private Join join;
        private Leave leave;
        private Message message;

        /// <summary>
        /// Stores no payload, so Join, Leave and Message all return null, even if the given type
        /// names a kind that usually carries one.
        /// </summary>
        public Event(EventType type)
        {
            this.type = type;
        }
        public Event(Join join)
        {
            this.type = EventType.JOIN;
            this.join = join;
        }
        public Event(Leave leave)
        {
            this.type = EventType.LEAVE;
            this.leave = leave;
        }
        public Event(Message message)
        {
            this.type = EventType.MESSAGE;
            this.message = message;
        }

        public EventType Type
        {
            get
            {
                return this.type;
            }
        }
        /// <summary>
        /// Set only by the Join constructor; otherwise null.
        /// </summary>
        public Join Join
        {
            get
            {
                return this.join;
            }
        }
        public Leave Leave
        {
            get
            {
                return this.leave;
            }
        }
        public Message Message
        {
            get
            {
                return this.message;
            }
        }
    }
}
