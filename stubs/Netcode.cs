// Sustituto de Unity.Netcode: este proceso es el anfitrión (servidor y dueño), así que un RPC es una
// llamada normal que corre aquí mismo.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer { get; set; } = true;
        public bool IsOwner { get; set; } = true;
    }

    public class NetworkVariable<T>
    {
        public T Value;
        public NetworkVariable(T value = default) { Value = value; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
}
