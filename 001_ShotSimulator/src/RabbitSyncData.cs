/*
 * Flat snapshot of a rabbit for sync: rotation as quaternion components, position as xyz, and its
 * animation index, color type and injured id. The id comes from the rabbit's own uid.
 */
using UnityEngine;

public class RabbitSyncData
{
    public int id;
    public float rx;
    public float ry;
    public float rz;
    public float rw;
    public float px;
    public float py;
    public float pz;
    public int ai;
    public int ct;
    public int ii;
    public void SetData(Rabbit rabbit)
    {
        id = rabbit.uid;
        Quaternion rotation = rabbit.transform.rotation;
        Vector3 position = rabbit.transform.position;
        rx = rotation.x;
        ry = rotation.y;
        rz = rotation.z;
        rw = rotation.w;
        px = position.x;
        py = position.y;
        pz = position.z;
        ai = rabbit.curAnimIndex;
        ct = rabbit.colorType;
        ii = rabbit.injuredID;
    }

}
