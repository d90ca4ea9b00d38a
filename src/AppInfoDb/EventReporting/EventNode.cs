/*
 * Singly linked list node holding one AppEvent; Next starts null until a caller links another
 * node.
 */
namespace PrideMex.ApplicationDatabase.EventReporting
{
    internal class EventNode
    {
        public AppEvent Event { get; private set; }

        public EventNode Next { get; set; }

        public EventNode(AppEvent appEvent)
        {
            Event = appEvent;
            Next = null;
        }
    }
}
