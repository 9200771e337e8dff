using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RalnoRa.Utils
{
    /// <summary>
    /// A set of recently seen items that forgets each one Ttl milliseconds after it was added
    /// (used to drop a network message received twice). Safe to use from several threads; while
    /// started, a timer removes the expired items.
    /// </summary>
    public class TimedBlockingQueue<T>
    {
        private readonly object _lock = new object();
        private readonly Dictionary<T, DateTime> _items = new Dictionary<T, DateTime>();
        private Timer _timer;
        private int _ttl = 60000;

        /// <summary>
        /// How long an item is kept, in milliseconds.
        /// </summary>
        public int Ttl
        {
            get { return _ttl; }
            set { _ttl = value > 0 ? value : 1; }
        }

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    RemoveExpired();
                    return _items.Count;
                }
            }
        }

        public void Add(T item)
        {
            lock (_lock)
            {
                _items[item] = DateTime.UtcNow.AddMilliseconds(_ttl);
            }
        }

        /// <summary>
        /// True when the item was added less than Ttl milliseconds ago.
        /// </summary>
        public bool Contains(T item)
        {
            lock (_lock)
            {
                DateTime expires;
                return _items.TryGetValue(item, out expires) && expires > DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Starts removing expired items every Ttl milliseconds.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(_ => { lock (_lock) { RemoveExpired(); } }, null, _ttl, _ttl);
                }
            }
        }

        /// <summary>
        /// Stops the cleanup and forgets every item.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                _items.Clear();
            }
        }

        private void RemoveExpired()
        {
            DateTime now = DateTime.UtcNow;
            foreach (T key in _items.Where(x => x.Value <= now).Select(x => x.Key).ToList())
            {
                _items.Remove(key);
            }
        }
    }
}
