/*
 * Wraps a non-null Transform and forwards message calls by method name to it.
 */
using UnityEngine;
using System;
using LuaInterface;

public class TransformWrapper
{
    private Transform transform;

    public TransformWrapper(Transform transform)
    {
        // Rejecting null here lets the forwarding methods use the field without checks.
        if (transform == null)
        {
            throw new ArgumentNullException();
        }

        this.transform = transform;
    }

    public void BroadcastMessage(string methodName)
    {
        transform.BroadcastMessage(methodName);
    }

    public void SendMessage(string methodName)
    {
        transform.SendMessage(methodName);
    }

}
