// Stand-in for Microsoft.Azure.Mobile.Client, eventing: the client's event manager and the store events that
// the file-sync trigger listens to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices.Eventing
{
    public interface IMobileServiceEvent
    {
        string Name { get; }
    }

    public interface IMobileServiceEventManager
    {
        IDisposable Subscribe<T>(Action<T> next) where T : class, IMobileServiceEvent;
        Task PublishAsync(IMobileServiceEvent mobileServiceEvent);
    }

    public enum LocalStoreOperationKind { Insert, Update, Upsert, Delete }

    public enum StoreOperationSource { Local, LocalPurge, ServerPull, ServerPush }

    public class StoreOperation
    {
        public StoreOperation(string tableName, string recordId, LocalStoreOperationKind kind, StoreOperationSource source)
        {
            TableName = tableName;
            RecordId = recordId;
            Kind = kind;
            Source = source;
        }

        public string TableName { get; }
        public string RecordId { get; }
        public LocalStoreOperationKind Kind { get; }
        public StoreOperationSource Source { get; }
    }

    public class StoreOperationCompletedEvent : IMobileServiceEvent
    {
        public StoreOperationCompletedEvent(StoreOperation operation)
        {
            Operation = operation;
        }

        public string Name => "MobileServices.StoreOperationCompleted";
        public StoreOperation Operation { get; }
    }

    internal class MobileServiceEventManager : IMobileServiceEventManager
    {
        private readonly List<Tuple<Type, Action<object>>> _subscriptions = new List<Tuple<Type, Action<object>>>();

        private sealed class Subscription : IDisposable
        {
            private readonly Action _dispose;
            public Subscription(Action dispose) { _dispose = dispose; }
            public void Dispose() => _dispose();
        }

        public IDisposable Subscribe<T>(Action<T> next) where T : class, IMobileServiceEvent
        {
            var entry = Tuple.Create<Type, Action<object>>(typeof(T), e => next((T)e));
            lock (_subscriptions)
                _subscriptions.Add(entry);
            return new Subscription(() => { lock (_subscriptions) _subscriptions.Remove(entry); });
        }

        public Task PublishAsync(IMobileServiceEvent mobileServiceEvent)
        {
            List<Tuple<Type, Action<object>>> targets;
            lock (_subscriptions)
                targets = _subscriptions.Where(s => s.Item1.IsInstanceOfType(mobileServiceEvent)).ToList();
            foreach (var target in targets)
                target.Item2(mobileServiceEvent);
            return Task.CompletedTask;
        }
    }
}
