/*
 * An empty MonoBehaviour that the enum tag components derive from.
 */
using UnityEngine;

namespace ShotSimulator.Tool
{
    public class BaseEnumTag : MonoBehaviour
    {
    }
}
