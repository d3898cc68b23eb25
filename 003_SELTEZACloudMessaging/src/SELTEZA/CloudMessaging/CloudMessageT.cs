using System;

namespace SELTEZA.CloudMessaging
{
    /// <summary>
    /// Base of every concrete message; T is the message class itself, so a receiver registers an
    /// Action&lt;T&gt; and gets the message with its own type.
    /// </summary>
    [Serializable]
    public abstract class CloudMessage<T> : CloudMessage where T : CloudMessage<T>
    {
        public override void Trigger(Delegate callbacks)
        {
            var typedCallbacks = callbacks as Action<T>;
            if (typedCallbacks != null)
            {
                typedCallbacks((T)this);
            }
        }
    }
}
