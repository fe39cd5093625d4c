/*
 * Thread-safe first-in, first-out store of pending controller operations. Producers call Add and a
 * consumer takes items with TryDequeue, while callers can inspect what is still waiting by
 * controller and type, or check completion.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace PelmeRia.Manager
{
    public class FentevoOperationQueue
    {
        IMessageLog logger = null;
        private ConcurrentQueue<FentevoOperationBase> Operations = new ConcurrentQueue<FentevoOperationBase>();

        public FentevoOperationQueue()
        {
            logger = MessageLogFactory.GetMessageLogger();
        }

        public void Add(FentevoOperationBase operation)
        {
            Operations.Enqueue(operation);
        }

        public bool TryDequeue(out FentevoOperationBase operation)
        {
            return Operations.TryDequeue(out operation);
        }

        /// <summary>
        /// Returns a count of queued items for controller cId whose type is type or derives from
        /// it. Enumeration runs over a snapshot, so adds or dequeues made meanwhile are not seen.
        /// </summary>
        public int ContainsOperationForController(int cId, Type type)
        {
            int contains = 0;
            foreach (var item in Operations)
            {
                if (item.ControllerId == cId && type.IsAssignableFrom(item.GetType()))
                {
                    contains++;
                }
            }
            return contains;
        }

        /// <summary>
        /// Checks only operations still queued, so an empty queue yields true.
        /// </summary>
        public bool IsCompleted()
        {
            return Operations.All(o => o.IsCompleted());
        }
    }
}
