using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Moves an arrow or bullet either kinematically or through the Rigidbody, reports a miss after 3 s
/// without a hit, and removes itself and its bullet hole after 15 s.
/// </summary>
public class ArrowBehavior : MonoBehaviour
{
    /// <summary>
    /// Static, so every projectile shares the one manager found by name in Start; a scene without
    /// an object named "GameManager" makes Start throw.
    /// </summary>
    private static GamingManager _gamingManager;


    /**
     * @brief prefab of the bullet hole
     */
    public GameObject bulletHolePrefab;

    /**
     * @brief the effective layers
     */
    public LayerMask hitLayers;

    /**
     * @brief which kind of projectile this object is
     */
    public SpawnType spawnType;

    /**
    * @brief use physics or kinematic movement
    */
    private bool bUsePhysics;
    /**
     * @brief moving direction when not using physics
     */
    private Vector3 Direction_Kinematic;
    /**
     * @brief moving speed when not using physics
     */
    private float Speed_Kinematic;
    /**
     * @brief counts the object age
     */
    private float Lifetime;
    /**
     * @brief 15s of life by default
     */
    private const float LifetimeLimit = 15f;
    /**
     * @brief 3s of life by default
     */
    private const float MissShootTime = 3f;
    /**
     * @brief flag of misshoot
     */
    private bool bHit;
    /**
     * @brief raised when the arrow has not hit anything after MissShootTime
     */
    public event MissShoot OnMissShoot;
    /**
     * @brief the previous position of the bullet
     */
    private UnityEngine.Vector3 previousPosition;
    /**
     * @brief the spawned bullet hole
     */
    private GameObject bulletHole;

    void Start()
    {
        // * Reference the GamingManager class 
        _gamingManager = GameObject.Find("GameManager").GetComponent<GamingManager>();

        if (this.spawnType == SpawnType.bullet)
        {
            // Only bullets record a starting position.
            this.previousPosition = this.transform.position;
        }

    }
    /**
     * @brief Sets up the movement of the arrow
     */
    public void Init(float speed, Vector3 dir, bool use_physics, bool useGravity = true)
        {
        //* Configuring the bullet-ed component of the bullet gameObject with physics :

        // get the rigibody component of bullet-ed GameObjects : 
        bUsePhysics = use_physics;
        UnityEngine.Rigidbody rigidbody = this.gameObject.GetComponent<Rigidbody>();

        if (this.bUsePhysics) // does the arrow use the physics
        {
            rigidbody.useGravity = useGravity;
            rigidbody.isKinematic = false;
            // dir is not normalized here, so its length scales the launch speed.
            rigidbody.velocity = dir * speed;
            
        }
        else
        {
            rigidbody.useGravity = useGravity;
            // A kinematic body ignores physics; Update moves it by Direction_Kinematic *
            // Speed_Kinematic each unpaused frame.
            rigidbody.isKinematic = true;
            rigidbody.velocity = Vector3.zero;
            this.Speed_Kinematic = speed;
            this.Direction_Kinematic = dir;
        }

        // in gun mode, the sphere collider is removed
        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            // In gun mode fruit ignore projectile triggers and hits arrive through
            // FruitBehavior.OnHitCollision instead.
            Destroy(this.GetComponent<SphereCollider>());
        }

    }

    /*
     * Update according to the Timestamp
     */
    void Update()
    {
        // checking the gamingManager to see if game has already paused
        if (_gamingManager.IsGamePaused())
        {
            // The pause check also stops aging, so paused time never counts toward the miss or
            // lifetime limits.
            return;
        }

        // if the bullet not use physics, we update its position with the Time.deltaTime
        if (this.bUsePhysics == false)
        {
            this.gameObject.transform.position += this.Direction_Kinematic * Time.deltaTime * this.Speed_Kinematic;
        }


        /**
        * @brief: update the age of the bullet and destroy it when its life expires
        */
        // 1. add the TimeDiff to Lifetime
        this.Lifetime += Time.deltaTime;
        // 2. counting down the remaining time before bullet-missing state
        if (this.Lifetime >= MissShootTime && this.bHit == false)
        {
            // trigger the event delegate
            this.OnMissShoot?.Invoke();
            this.bHit = true;
        }
        // 3. implementing the destoying function: when the object exceed the preset LifetimeLimit
        if (this.Lifetime > LifetimeLimit)
        {
            // destory the bullet
            Destroy(this.gameObject);
            // destory the bullet hole
            if (this.bulletHole)
            {
                // The hole is parented to the hit object, so it is destroyed explicitly here along
                // with the projectile.
                Destroy(this.bulletHole);
            }
        }


    }

    /**
 * @brief : trigger the hit event
 */
    public void HitAFruit()
    {
        this.bHit = true;
    }

    // Implemetation of the collider behaviour of the gameObject
    /*
     * When the bullet object collides with the other objects :
     */
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "StaticCollisionScene")
        {
            Rigidbody rigidBody;
            rigidBody = this.GetComponent<Rigidbody>();
            // Hitting static scenery freezes the projectile in place so it stays stuck until its
            // lifetime ends.
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector3.zero;
        }
    }


    public void CreateBulletHole(Vector3 position, Vector3 normal, Transform parentTransform)
    {

        Rigidbody rigidBody;
        rigidBody = this.GetComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector3.zero;

        if (this.bulletHolePrefab != null)
        {
            bulletHole = GameObject.Instantiate(bulletHolePrefab, position, Quaternion.LookRotation(normal));
            bulletHole.transform.SetParent(parentTransform);
            // The 0.01 offset along the normal lifts the decal off the surface so it does not
            // flicker against it.
            bulletHole.transform.position = position + normal * 0.01f;
        }

    }


    public delegate void MissShoot();
}
