/*
 * Dictionary guarded by a reader-writer lock: lookups share a read lock, while writes, removals
 * and disposal take the exclusive write lock. It disposes the values it holds. Replacing a value
 * through the indexer disposes the old one, and Dispose disposes every disposable value still
 * stored. Remove returns whether the key existed and does not dispose the removed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lib.Common {
    /// <summary>
    /// This class is a temporary fix, until we can figure out how to make galvorio sending
    ///   the talbetor.intent.CALLOUT with the proper callid of an outgoing call.
    ///   Without the sent callid we cannot direct the SIP callbacks to the ManagedCall objects.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : IDisposable
    {
        readonly ReaderWriterLockSlim _padlock = new ReaderWriterLockSlim();
        readonly Dictionary<TKey, TValue> _Dictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Set-only indexer; reads go through TryGetValue.
        /// </summary>
        public TValue this[TKey key]
        {
            set
            {
                _padlock.EnterWriteLock();
                try
                {
                    TValue item;
                    // Example: setting key A to value X and then to Y disposes X, if it is
                    // IDisposable, before Y is stored.
                    if (_Dictionary.TryGetValue(key, out item))
                    {
                        var disposableValue = item as IDisposable;
                        if (disposableValue != null)
                            disposableValue.Dispose();
                    }
                    _Dictionary[key] = value;
                }
                finally
                {
                    _padlock.ExitWriteLock();
                }
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            _padlock.EnterReadLock();
            try
            {
                return _Dictionary.TryGetValue(key, out value);
            }
            finally
            {
                _padlock.ExitReadLock();
            }
        }

        public bool Remove(TKey key)
        {
            _padlock.EnterWriteLock();
            try
            {
                return _Dictionary.Remove(key);
            }
            finally
            {
                _padlock.ExitWriteLock();
            }
        }

        public void Dispose()
        {
            _padlock.EnterWriteLock();
            try
            {
                // Values are disposed but left in the dictionary.
                foreach (var item in _Dictionary.Values.Where(item => item is IDisposable).
                                                        Select(item => item as IDisposable))
                    item.Dispose();
            }

            finally
            {
                _padlock.ExitWriteLock();
            }
            GC.SuppressFinalize(this);
        }
    }
}
