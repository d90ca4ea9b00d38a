using System;
using System.Threading;

namespace Talrotro.Util.Collections.FineGrained
{
    public class ConcurrentQueue<T>
    {
        public ConcurrentQueue()
            : this(true, true)
        {
        }

        public ConcurrentQueue(bool enqueueHasLock, bool dequeueHasLock)
        {
            if (dequeueHasLock)
            {
                _headLock = new object(); // for synchronizing consumers
            }
            if (enqueueHasLock)
            {
                _tailLock = new object(); // for synchronizing producers
            }
            _head = _tail = new Node();
        }

        public int Count { get { return _count; } }

        public void Clear()
        {
            ACQUIRE_LOCK(_headLock);
            ACQUIRE_LOCK(_tailLock);
            try
            {
                _head = _tail; // reset to an empty queue
                _head.Value = default(T);
                _count = 0; // reset Count
            }
            finally
            {
                RELEASE_LOCK(_tailLock);
                RELEASE_LOCK(_headLock);
            }
        }

        public int Enqueue(T item)
        {
            var node = new Node() {Value = item};

            ACQUIRE_LOCK(_tailLock);
            try
            {
                // emplace node at tail
                _tail.Next = node;
                _tail = node; // reset tail to the latest-enqueued item
                return Interlocked.Increment(ref _count);
            }
            finally
            {
                RELEASE_LOCK(_tailLock);
            }
        }

        public bool Dequeue(out T item)
        {
            item = default(T);

            ACQUIRE_LOCK(_headLock);
            try
            {
                Node currHead = _head;
                Node head = currHead.Next; // get pointer to actual head
                if (head != null)
                {
                    item = head.Value;
                    head.Value = default(T); // Clear this node
                    _head = head;
                    Interlocked.Decrement(ref _count); // decrement count
                    return true;
                }
                return false;
            }
            finally
            {
                RELEASE_LOCK(_headLock);
            }
        }

        public bool Dequeue(out T item, Predicate<T> condition)
        {
            item = default(T);

            ACQUIRE_LOCK(_headLock);
            try
            {
                Node currHead = _head;
                Node head = currHead.Next; // get pointer to actual head
                if (head != null)
                {
                    if (condition(head.Value))
                    {
                        item = head.Value;
                        head.Value = default(T); // Clear this node
                        _head = head;
                        Interlocked.Decrement(ref _count); // decrement count
                        return true;
                    }
                    return false;
                }
                return false;
            }
            finally
            {
                RELEASE_LOCK(_headLock);
            }
        }

        public bool Peek(out T item)
        {
            item = default(T);

            ACQUIRE_LOCK(_headLock);
            try
            {
                Node currHead = _head;
                Node head = currHead.Next; // get pointer to actual head
                if (head != null)
                {
                    item = head.Value;
                    return true;
                }
                return false;
            }
            finally
            {
                RELEASE_LOCK(_headLock);
            }
        }

        /// <summary>
        /// Wrapper for Monitor.Enter. This method is defined as a way to better isolate physical
        /// locking from our code logic -- for example, if lock are ever implemented with
        /// a lighter-weight primitive than Monitor.Enter(). If o is null, it is assumed to be a lock-free
        /// implementation, and the call is ignored.
        /// </summary>
        /// <param name="o">the object to lock. If null, assume lock-free.</param>
        private void ACQUIRE_LOCK(Object o)
        {
            if (o != null)
            {
                Monitor.Enter(o);
            }
        }

        /// <summary>
        /// Wrapper for Monitor.Exit. This method is defined as a way to better isolate physical
        /// locking from our code logic -- for example, if lock are ever implemented with
        /// a lighter-weight primitive than Monitor.Exit(). If o is null, it is assumed to be a lock-free
        /// implementation, and the call is ignored.
        /// </summary>
        /// <param name="o">the object to unlock. if null, assume lock-free.</param>
        private void RELEASE_LOCK(Object o)
        {
            if (o != null)
            {
                Monitor.Exit(o);
            }
        }

        private class Node
        {
            public T Value;
            public Node Next;
        }

        private int _count;
        private Node _head;
        private Node _tail;
        private readonly object _headLock;
        private readonly object _tailLock;
    }
}
