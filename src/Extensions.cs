/*
 * Small extension helpers for random picks and layer masks.
 */
using UnityEngine;

public static class Extensions
{
    public static T GetRandom<T>(this T[] _array)
    {
        // Integer Random.Range excludes the upper bound, so every index is reachable and valid.
        return _array[Random.Range(0, _array.Length)];
    }

    public static bool Contains(this LayerMask _mask, int _layer)
    {
        return (_mask.value & (1 << _layer)) != 0;
    }
}
