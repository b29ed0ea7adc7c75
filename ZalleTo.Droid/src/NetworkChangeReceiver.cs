/*
 * Tracks the device's network state and pushes each change to registered listeners. Each broadcast
 * recomputes the state from ConnectivityManager, stores it, and notifies every listener in the
 * list. A new listener gets the last stored state at once.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using System.Collections.Generic;

using ZalleTo.Droid.Classes;

namespace ZalleTo.Droid
{
    class NetworkChangeReceiver : BroadcastReceiver
    {
        public interface NetworkChangeReceiverListener
        {
            void NetworkChanged(NetworkType type);
        }

        protected NetworkType curState;
        protected List<NetworkChangeReceiverListener> listeners;

        public NetworkChangeReceiver()
        {
            this.listeners = new List<NetworkChangeReceiverListener>();
        }

        public override void OnReceive(Context context, Intent intent)
        {
            curState = GetConnectivityStatus(context);
            NotifyStateToAll(curState);
        }

        /// <summary>
        /// Maps the active network to a NetworkType. Wifi and mobile are recognised; no active
        /// network, or any other type, gives NotConnected.
        /// </summary>
        public static NetworkType GetConnectivityStatus(Context context)
        {
            ConnectivityManager cm = context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
            NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
            if (activeNetwork != null)
            {
                if (activeNetwork.Type == ConnectivityType.Wifi) 
                {
                    return NetworkType.Wifi;
                }
                else if (activeNetwork.Type == ConnectivityType.Mobile) 
                {
                    return NetworkType.Mobile;
                }
            } 
            return NetworkType.NotConnected;
        }

        public void NotifyStateToAll(NetworkType type)
        {
            foreach (NetworkChangeReceiverListener listener in listeners)
                NotifyState(listener, type);
        }

        /// <summary>
        /// Null entries are skipped, so a null passed to addListener is kept in the list but never
        /// called.
        /// </summary>
        public void NotifyState(NetworkChangeReceiverListener listener, NetworkType type)
        {
            if (listener != null)
            {
                listener.NetworkChanged(type);
            }
        }

        /// <summary>
        /// Before the first broadcast, the new listener receives the enum's default value. The list
        /// allows duplicates, so a listener added twice is notified twice, and removeListener
        /// removes only one copy.
        /// </summary>
        public void addListener(NetworkChangeReceiverListener l)
        {
            listeners.Add(l);
            NotifyState(l, curState);
        }

        public void removeListener(NetworkChangeReceiverListener l)
        {
            listeners.Remove(l);
        }
    }
}
