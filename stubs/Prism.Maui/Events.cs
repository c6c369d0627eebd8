// Stand-in for Prism for .NET MAUI: the event aggregator.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> events = new();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var e))
                    events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
        protected readonly List<Action> Subscriptions = new();
    }

    public class SubscriptionToken
    {
        internal SubscriptionToken(Action action) => Action = action;
        internal Action Action { get; }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            // The action is held strongly until Unsubscribe; Prism's Subscribe by default keeps
            // only a weak reference to it.
            lock (Subscriptions) Subscriptions.Add(action);
            return new SubscriptionToken(action);
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions) Subscriptions.Remove(token.Action);
        }

        public void Publish()
        {
            Action[] actions;
            lock (Subscriptions) actions = Subscriptions.ToArray();
            foreach (var action in actions) action();
        }
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}
