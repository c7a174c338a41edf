/*
 * Static registry that maps a network view id and an RPC method to the delegates to call for them.
 * Method names become indexes, first from the RpcList in PhotonNetwork.PhotonServerSettings, then
 * by appending unknown names. The index and view id are packed into one int key. RegisterRPC
 * combines delegates under a key, UnregisterRPC removes them and drops the key when none are left,
 * and ExecuteRPC calls the combined delegate by method name or index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Network
{
    public class RPCDispatcher
    {

        public RPCDispatcher() { }

        static Dictionary<string, int> _rpcMethodNames;
        public static Dictionary<string, int> RpcMethodNames
        {
            // An empty map is rebuilt from the settings, the same as a missing one.
            get { return (_rpcMethodNames != null && _rpcMethodNames.Count > 0) ? _rpcMethodNames : Init(); }
        }

        public static void RegisterRPC(int netViewID, String methodName, Delegate deleg)
        {
            int key = GetKey(netViewID, methodName);

            Delegate d;
            if (_rpcDelegates.TryGetValue(key, out d))
                _rpcDelegates[key] = Delegate.Combine(d, deleg);
            else
                _rpcDelegates.Add(key, deleg);
        }

        public static void UnregisterRPC(int netViewID, String methodName, Delegate deleg)
        {
            int key = GetKey(netViewID, methodName);

            Delegate d;
            if (_rpcDelegates.TryGetValue(key, out d))
            {
                d = Delegate.Remove(d, deleg);
                if (d != null)
                    _rpcDelegates[key] = d;
                else
                    _rpcDelegates.Remove(key);
            }
        }

        public static bool ExecuteRPC(int netViewID, string methodName, object[] args)
        {
            return ExecuteRPC(GetKey(netViewID, methodName), args);
        }

        public static bool ExecuteRPC(int netViewID, int methodIndex, object[] args)
        {
            return ExecuteRPC(GetKey(netViewID, methodIndex), args);
        }

        static bool ExecuteRPC(int rpcKey, System.Object[] args)
        {
            Delegate d;
            if (_rpcDelegates.TryGetValue(rpcKey, out d))
            {
                // DynamicInvoke checks args against the delegate's signature at run time and
                // throws on a mismatch. With a combined delegate, every registered handler runs
                // with the same args.
                d.DynamicInvoke(args);
                return true;
            }

            return false;
        }

        static int GetKey(int netViewID, string methodName)
        {
            if(_rpcMethodNames == null)
                Init();

            int methodIndex;
            if (!_rpcMethodNames.TryGetValue(methodName, out methodIndex))
            {
                // Names not in RpcList get the next free index; with 10 listed names, the first
                // unknown name gets 10. These indexes therefore depend on the order of calls.
                methodIndex = _rpcMethodNames.Count;
                _rpcMethodNames.Add(methodName, methodIndex);
            }

            return GetKey(netViewID, methodIndex);
        }

        static int GetKey(int netViewID, int methodIndex)
        {
            // Example: view 5 and method index 2 give (2 << 24) | 5 = 33554437. Keys stay distinct
            // only while view ids fit in 24 bits and method indexes are below 256.
            return (methodIndex << 24) | netViewID;//reserving the lower 24 bit for the view ID
        }

        static Dictionary<string, int> Init()
        {
            _rpcMethodNames = new Dictionary<string, int>(PhotonNetwork.PhotonServerSettings.RpcList.Count);

            // A later duplicate in RpcList overwrites an earlier one, so a repeated name keeps its
            // last index.
            for (int i = 0, c = PhotonNetwork.PhotonServerSettings.RpcList.Count; i < c; i++)
            {
                _rpcMethodNames[PhotonNetwork.PhotonServerSettings.RpcList[i]] = i;
            }

            return _rpcMethodNames;
        }

        static Dictionary<int, Delegate> _rpcDelegates = new Dictionary<int, Delegate>();
    }
}
