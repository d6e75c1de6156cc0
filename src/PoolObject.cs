/*
 * Base component with an empty OnObjectReuse hook that subclasses can override.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour
{
    public virtual void OnObjectReuse() { }
}
