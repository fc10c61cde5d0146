/*
 * Declares an empty MonoBehaviour component that adds no fields or behaviour.
 */
using UnityEngine;

namespace ObviNo.Testing
{
    public class DebugMarker : MonoBehaviour { }
}
