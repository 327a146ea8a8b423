/*
 * Plain data pairing an integer index with a list of Vector3 positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinePosition
{

    public int index;
    public List<Vector3> pos;
}
