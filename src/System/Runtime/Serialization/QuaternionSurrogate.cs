/*
 * Lets a formatter with a surrogate selector serialize UnityEngine.Quaternion. It writes the four
 * float components under the names x, y, z and w, then reads them back by the same names.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System;

namespace System.Runtime.Serialization
{
    // Serialization surrogate for quaternions
    sealed class QuaternionSurrogate : ISerializationSurrogate
    {
        public QuaternionSurrogate() {}

        public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
        {
            Quaternion quat = (Quaternion)obj;
            info.AddValue("x", quat.x);
            info.AddValue("y", quat.y);
            info.AddValue("z", quat.z);
            info.AddValue("w", quat.w);
        }
        
        public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Quaternion is a struct, so obj is unboxed into a local copy. The returned boxed
            // copy, not obj, carries the read components.
            Quaternion quat = (Quaternion)obj;
            quat.x = (float)info.GetValue("x", typeof(float));
            quat.y = (float)info.GetValue("y", typeof(float));
            quat.z = (float)info.GetValue("z", typeof(float));
            quat.w = (float)info.GetValue("w", typeof(float));
            return quat;
        }
    }
}
