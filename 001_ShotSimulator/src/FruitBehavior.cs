using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using ShatterToolkit;
using ShatterToolkit.Helpers;

/** 
 * @brief Defines some basic behviour about the fruit object
*/
public class FruitBehavior : MonoBehaviour
{
    /// <summary>
    /// Fruit count as arrived once their z drops below 5, which is taken as the player plane.
    /// </summary>
    public const float ArrivingDist = 5;                // when the object passes z = 5, it arrives to the camera

    // material objects for replacing
    [SerializeField]
    public Material IceMat_NoTex;
    [SerializeField]
    public Material IceMat_Tex;


    /// <summary>
    /// One list per MeshParent child, indexed by child order, so UnFrost can restore the originals.
    /// </summary>
    private List<List<Material>> MatBeforeFrost = new List<List<Material>>();




    // Basic Parameters for pose calcualtion and trajectory drawings
    private float Trajectory_coef_a;
    private float Trajectory_coef_b;
    private float Trajectory_coef_c;
    private Vector3 Original_position;
    private Vector3 Target_position;

    // For Trajectory Calculate
    public bool bMoveAlongTrajectory = true;
    private float ExistingTime = 0f;
    /// <summary>
    /// Time along the arc, advanced only while bMoveAlongTrajectory is set.
    /// </summary>
    private float TrajectoryTime;                       // until the current timestamp, the time that move along the trajectory 
    private float TrajectoryLifetime;                   // unit : s

    // For the rotation 
    private Vector3 SpinAxis;
    private float SpinSpeed;

    // For the gameObject type
    private FruitType Type;

    // For Smash Effect
    private GamingManager _gamingManager;
    private Material PostSplitMat;
    private GameObject JuiceSplash;
    private List<GameObject> ToShatter = new List<GameObject>();

    // delegates of the behaviours of game objects
    public event ArriveDelegate OnArrive;
    public event OnHitDelegete OnHitEvent;

    private GameObject MeshParent;

    //tag and layer to set, for Unified currently : 
    private string tagToSet = "Fruit";
    private string layerToSet = "Target1";
    // juice stain spirte for current fruit object:Filled in the Init(), UIStain
    public Sprite JuiceStain;

    


    /** Returning the type (enum) of the fruit object*/
    public FruitType GetFruitType()
    {
        return this.Type;
    }

    private void Awake()
    {
        

    }

    // Start is called before the first frame update
    void Start()
    {

    }

   

    // Update is called once per frame
    void Update()
    {
        if(this._gamingManager.IsGamePaused() == false)
        {
        this.ExistingTime += Time.deltaTime;
        // Fruit arrive deleate 
        if (this.gameObject.transform.position.z < ArrivingDist)   
        {
            // Raised on every frame the fruit stays past the plane, not once, and Invoke throws
            // with no subscriber.
            OnArrive.Invoke(this);
        }

        // set emit light for special fruits
        if(this.Type == FruitType.ComboPomegranate || this.Type == FruitType.RainbowApple || Type == FruitType.FrozenBanana)
        {
            foreach(MeshRenderer renderer in this.GetComponentsInChildren<MeshRenderer>())
            { 
                    // Renderer.materials returns per-renderer instances, so the glow changes only
                    // this fruit.
                    foreach (Material material in renderer.materials)
                    {
                        // The glow strength is a 1 s sine wave between 0 and 0.65; at ExistingTime
                        // = 0.25 s it peaks at 0.65.
                        float new_emission_strength = (Mathf.Sin(this.ExistingTime * Mathf.PI * 2) + 1) * .5f * 0.65f ;
                        // by default, we do not use HDR color in the staning materials
                        Color new_emission_color = new Color(new_emission_strength, new_emission_strength, new_emission_strength);
                        material.SetColor("_EmissionColor", new_emission_color);

                    }
            }
        }
        }


        // udpate the position
        if (this.bMoveAlongTrajectory)                                              // Test every frame whather the gameObject should move along the trajectory
        {
            // This block sits outside the pause check, so the fruit keeps moving while paused
            // unless bMoveAlongTrajectory is cleared.
            this.TrajectoryTime += Time.deltaTime;

            // z and x advance linearly with time while y follows the parabola in z; with no clamp
            // the fruit keeps flying past the target after TrajectoryLifetime.
            float proj_z = Mathf.Lerp(Original_position.z, Target_position.z, TrajectoryTime / TrajectoryLifetime);
            // The height is a function of z, so the arc depends only on the start and target
            // points and on the coefficients from GamingValues.
            float proj_y = Trajectory_coef_a * proj_z * proj_z + Trajectory_coef_b * proj_z + Trajectory_coef_c;
            float proj_x = Mathf.Lerp(Original_position.x, Target_position.x, TrajectoryTime / TrajectoryLifetime);


            this.gameObject.transform.position = new Vector3(proj_x, proj_y, proj_z);

            transform.Rotate(this.SpinAxis, Time.deltaTime * this.SpinSpeed);


        }
    }


    /**
     * @brief Calculate the trajectory equation for later use
     * @details We first calculate the parameters for the  Parabola Trajectory Equation (a * x^2 + b * x + c)
     * Using location of spawn point (x_0, y_0) and target point on camera plane (x_1, y_1), derive the equation coef as follows
     */
    public void Init(FruitType ty, GamingManager manager, Vector3 spawnLocation, Vector3 targetLocation, float timeToArraive)
    {
        this._gamingManager = manager;
        this.Type = ty;
        // calculate trajectory coefficiency
        this.Original_position = spawnLocation;
        this.Target_position = targetLocation;
        // Coefficients for y = a·z² + b·z + c through the spawn and target points.
        GamingValues.CalcTrajectoryEquationCoef(spawnLocation, targetLocation, out this.Trajectory_coef_a, out this.Trajectory_coef_b, out this.Trajectory_coef_c);

        /**
         * @param timeToArraive lifetime of the fruit game object on the flying trajectory
         */
        this.TrajectoryLifetime = timeToArraive;

        // Initing the status of the fruits, including its size and material

        /**
         * @param ty fruit type to init
         * @param _gamingManager the singleton GamingeManager object; for accessing fruit materials
         * @param PostSplitMat the material the fruit object use after the being sliced
         * @param JuiceSplash : glass broken object and the sound objects
         */
        GameObject FruitPrefab = _gamingManager.gameObject.GetComponent<FruitTypeList>().GetFruit(ty, true, out this.PostSplitMat, out this.JuiceSplash, out this.JuiceStain);

        /**
         * @brief Objects information need to be configured in advance :
         * Slice Fruit requires: fruits with sliceable component (name) and colider :
         * FruitPrefab:
         *  all children objects with ShatterIncluded Tag has the sliceable component
         *      include MehsFilter and MeshRenderer
         * will instantiate the fruit objects here, by design I will not change the localposition and localrotation of children object in the FruitPrefab itself (but in the this(FruitPrefab) instance).
         */
        this.MeshParent = Instantiate(FruitPrefab, this.gameObject.transform);    // (Mehs Prefab + Game Object Tag) separated design

        /**
         * @brief configure the tag of the fruit game objects
         */
        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            // In gun mode the root, mesh parent and shatterable children share one tag and layer
            // so hits on any part register.
            this.gameObject.tag = tagToSet;
            this.gameObject.layer = LayerMask.NameToLayer(layerToSet);
            this.MeshParent.tag = tagToSet;
            this.MeshParent.layer = LayerMask.NameToLayer(layerToSet);


        }


        // adding the rigibody component for the current object
        Rigidbody rigidBody = this.gameObject.AddComponent<Rigidbody>();
        // A kinematic body without gravity lets triggers fire while Update alone drives the
        // motion.
        rigidBody.isKinematic = true;
        rigidBody.useGravity = false;

        // adding behaviours and replace the material of the fruit part to its replacement, so that the fruit object becomes "sliceable"
        for (int i = 0; i < this.MeshParent.transform.childCount; i++)
        {
            /*
             * @brief
             * The sliceable is done by replacing the material of its mesh part to its replacement, and toggling the outside sheilding of the sliceable part.
             */
            GameObject obj = this.MeshParent.transform.GetChild(i).gameObject;
            if (obj.CompareTag("ShatterIncluded"))
            {

                /**
                 * @brief " Configure the tag of children fruit objecys"
                 */
                if (GlobalData.MyDeviceMode == DeviceMode.Gun)
                {
                    obj.tag = tagToSet;
                    obj.layer = LayerMask.NameToLayer(layerToSet);

                }

                ShatterTool st = obj.AddComponent<ShatterTool>();   // adding breaking component
                PieceRemover pr = obj.AddComponent<PieceRemover>();  // PieceRemover is a generation-sensitive component

                // Pieces can split up to generation 2, and generation-2 pieces are removed after a
                // 1 s delay.
                st.GenerationLimit = 2;
                pr.startAtGeneration = 2;
                pr.timeDelay = 1;
                // The post-split message lets PostSplitBehaviour apply its material and explosion
                // to the new pieces.
                st.SendPostSplitMessage = true;
                // adding TargetUv mappers for the generated fruit
                obj.AddComponent<TargetUvMapper>();
                ToShatter.Add(obj);
            }
               
            
            // replace the materials with its replacement
            MeshRenderer MeshRend = obj.GetComponent<MeshRenderer>();   // easily moving the game object
            // Every child gets an entry, shatterable or not, so the index i matches the child
            // index in Frost and UnFrost.
            MatBeforeFrost.Add(new List<Material>());
            foreach (Material mat in MeshRend.materials)
            {
                MatBeforeFrost[i].Add(mat);
            }


        }

        // special add-ins for some super fruit

        if (this.Type == FruitType.ComboPomegranate)
        {
            ComboPomegaranteBehavior comboPomegaranteBehavior = this.gameObject.AddComponent<ComboPomegaranteBehavior>();
            comboPomegaranteBehavior.Init(this._gamingManager);
        }

        // Setting an object to slightly rotate, in case players missed the center of the object, while some part of the object still contains points
        // => let the fruit spin
        this.SpinAxis = Random.rotation * Vector3.forward;
        // Spin speed is 90 to 180 around a random axis.
        this.SpinSpeed = UnityEngine.Random.Range(90f, 180f);
    }


    // implement the collision between the arrow and the game object
    private void OnTriggerEnter(Collider other)
    {
        // special fruit collide with background clear fruit
        if(other.gameObject.GetComponent<FullscreenClearBubbleBehavior>())
        {
            // A full-screen clear bubble counts as a non-critical hit at the fruit center and
            // works in both device modes.
            OnHitEvent.Invoke(this, this.gameObject.transform.position, false);
            return;
        }

        // assess shoot method and decide whether to bullet the gameobject
        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            // In gun mode projectile hits come through OnHitCollision instead.
            return;
        }

        ArrowBehavior arrow = other.gameObject.GetComponent<ArrowBehavior>();
        if (arrow) {
            arrow.HitAFruit();
            float arrowDistance = this.gameObject.transform.position.magnitude;
            // The arrow position is projected onto the fruit's distance from the origin along the
            // arrow's own ray.
            Vector3 ArrowRotationEndLocation = arrow.transform.position.normalized * arrowDistance;
            Vector3 deviation = ArrowRotationEndLocation - this.gameObject.transform.position;

            /**
             * @brief : triggering Hit event of fruit
             */
            if (deviation.magnitude <= 1)
            {
                OnHitEvent.Invoke(this, other.ClosestPoint(this.gameObject.transform.position), true);
            }
            else
            {
                OnHitEvent.Invoke(this, other.ClosestPoint(this.gameObject.transform.position), false);
            }
        }
    }
    /// <summary>
    /// Entry point for hits detected elsewhere, such as gun-mode raycasts; a null shootObj falls
    /// through to the clear-bubble check.
    /// </summary>
    public void OnHitCollision(Collider other, ArrowBehavior shootObj)
    {
        
        if (shootObj)
        {
            shootObj.HitAFruit();
            float arrowDistance = this.gameObject.transform.position.magnitude;
            Vector3 ArrowRotationEndLocation = shootObj.transform.position.normalized * arrowDistance;
            Vector3 deviation = ArrowRotationEndLocation - this.gameObject.transform.position;

            /**
             * @brief : triggering Hit event of fruit
             */
            if (deviation.magnitude <= 1)
            {
                OnHitEvent.Invoke(this, other.ClosestPoint(this.gameObject.transform.position), true);
            }
            else
            {
                OnHitEvent.Invoke(this, other.ClosestPoint(this.gameObject.transform.position), false);
            }
        }
        else
        {
            // special fruit detection
            if (other.gameObject.GetComponent<FullscreenClearBubbleBehavior>())
            {
                OnHitEvent.Invoke(this, this.gameObject.transform.position, false);
            }
        }
    }


    /**
     * @brief Break the fruit object => calls ShatterEffect in the instantiated script object
     */
    public void SmashEffect()
    {
        foreach (GameObject toShatter in ToShatter)
        {
            // Each shatterable part gets a body so its pieces fly apart physically.
            Rigidbody ToShatterBody = toShatter.AddComponent<Rigidbody>();
            ToShatterBody.mass = 1;
            ToShatterBody.angularDrag = 5f;
            PostSplitBehaviour psBehavior = toShatter.AddComponent<PostSplitBehaviour>();
            psBehavior.PostSplitMat = this.PostSplitMat;    // passing the material of the exploding fruit for the sliced part 
            psBehavior.ExplosionPosition = this.gameObject.transform.position;

            // The explosion point is the fruit center.
            toShatter.SendMessage("Shatter", this.gameObject.transform.position);
        }

        /**
         * @brief Spawning a temporary particle system to enhanced the visual effect: juice smashing effect + smashing sound
         * @param JuiceSplash : the Original juice_splash object instantnaiate definition
         * @note Spawned particle system effect is destroyed after 1.5s (3s for bombs) together with the playable sounds
         */
        GameObject juice_splash = Instantiate(this.JuiceSplash, this.gameObject.transform.position, Quaternion.identity);
        // set vfx sound
        AudioSource _audioSource = juice_splash.AddComponent<AudioSource>();
        _audioSource.clip = this._gamingManager.GetAudioManager().GetRandomSound(this.Type == FruitType.Bomb?SoundCategory.BombExplode:SoundCategory.FruitSmash);
        // play sounds only when the user settings say YES:
        if (UserSettings.ins.openEffect)
        {
            _audioSource.Play();
        }
        // The splash and its sound live 3 s for bombs and 1.5 s for everything else.
        GamingManager.DelayDestroy(this._gamingManager, juice_splash, this.Type == FruitType.Bomb ? 3f : 1.5f);

        // Destroy the current gameObject (FruitBehavior script container game object)
        Destroy(this.gameObject);
    }


    /**
     * @brief frost the fruit object with new material
     */
    public void Frost()
    {
        Debug.Log("Start Frost");
        for (int i = 0; i < this.MeshParent.transform.childCount; i++)
        {
            MeshRenderer MeshRend = this.MeshParent.transform.GetChild(i).gameObject.GetComponent<MeshRenderer>();   // only the tranform within the fruit included ; easily moving the game object
            // create new arr of material
            Material[] mats = new Material[MeshRend.materials.Length];
            for(int j = 0; j < MeshRend.materials.Length; j++)
            {
                Color cur_color = MeshRend.materials[j].color;
                // A part without a main texture gets the IceMat_Tex copy; a textured part gets
                // IceMat_NoTex tinted with its old color.
                if (MeshRend.materials[j].mainTexture == null)
                {
                    mats[j] = new Material(this.IceMat_Tex);
                }
                else
                {
                    mats[j] = new Material(this.IceMat_NoTex);
                    // Each copy is a new Material so the shared ice assets are not altered.
                    mats[j].SetColor("_MainCol", cur_color);                                // get off the color of the current gameObjecr
                }
            }
            // assigning the arr of material as the subject material of the MeshRenderer
            MeshRend.materials = mats;
        }
    }
    /**
     * @brief unfreeze the fruit object, restore the original materials
     */
    public void UnFrost()
    {
        for (int i = 0; i < this.MeshParent.transform.childCount; i++)
        {
            MeshRenderer MeshRend = this.MeshParent.transform.GetChild(i).gameObject.GetComponent<MeshRenderer>();   // only the tranform within the fruit included ; easily moving the game object
            Material[] mats = new Material[MeshRend.materials.Length];
            for (int j = 0; j < MeshRend.materials.Length; j++)
            {
                // Relies on the renderer still having as many materials as it had when Init stored
                // them.
                mats[j] = MatBeforeFrost[i][j];
            }
            MeshRend.materials = mats;
        }
    }


    /**
     * @brief Define the delgate types of the events
     */
    public delegate void ArriveDelegate(FruitBehavior fb);
    public delegate void OnHitDelegete(FruitBehavior fb, Vector3 hit_p, bool bCritical);
}
