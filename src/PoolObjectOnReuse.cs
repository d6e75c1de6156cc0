/*
 * Pooled object whose reuse hook only writes a debug log message.
 */
using UnityEngine;

public class PoolObjectOnReuse : PoolObject
{
    public override void OnObjectReuse()
    {
        Debug.Log("REUSAR ESTE OBJETO!");
    }
}
