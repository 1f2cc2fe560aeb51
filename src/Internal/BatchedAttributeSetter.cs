using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Collects the attribute writes of a configuration query and applies them together when it is
    /// disposed, so that every driver read finishes before any model value changes.
    /// </summary>
    internal sealed class BatchedAttributeSetter : IDisposable
    {
        private readonly IInstrumentMemento _instrumentMemento;
        private readonly List<(Action Action, bool QueueEvents)> _actions = new List<(Action Action, bool QueueEvents)>();
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchedAttributeSetter"/> class.
        /// </summary>
        /// <param name="instrumentMemento">The memento whose attributes are written.</param>
        public BatchedAttributeSetter(IInstrumentMemento instrumentMemento)
        {
            _instrumentMemento = instrumentMemento;
        }

        /// <summary>
        /// Adds an action that writes model values; it runs when the setter is disposed, in the order
        /// the actions were added.
        /// </summary>
        /// <param name="action">The action that writes the values.</param>
        /// <param name="queueEvents">
        /// True to let the change events of the written attributes go out (they are raised together once
        /// the batch is applied); false to apply the action while state-change watching is suspended, so
        /// that values read back from the hardware do not ask for another hardware update.
        /// </param>
        public void AddAction(Action action, bool queueEvents = false)
        {
            _actions.Add((action, queueEvents));
        }

        /// <summary>
        /// Adds a write of <paramref name="value"/> to <paramref name="attribute"/>.
        /// </summary>
        /// <typeparam name="T">The value type of the attribute.</typeparam>
        /// <param name="value">The value to write.</param>
        /// <param name="attribute">The attribute to write.</param>
        /// <param name="queueEvents">See <see cref="AddAction"/>.</param>
        public void AddSetter<T>(T value, IEnumAttribute<T> attribute, bool queueEvents = false)
        {
            AddAction(() => attribute.CurrentValue = value, queueEvents);
        }

        /// <summary>
        /// Applies the collected writes under the memento lock.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            lock (_instrumentMemento)
            {
                foreach (var (action, queueEvents) in _actions)
                {
                    if (queueEvents)
                    {
                        action();
                    }
                    else
                    {
                        using (_instrumentMemento.GuardStateChangeWatcher())
                        {
                            action();
                        }
                    }
                }
            }

            _actions.Clear();
        }
    }
}
