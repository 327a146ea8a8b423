using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The crosshair of scenes Game and GameChallenge: the first player's AimCrossHair, on the
/// crosshair image itself. It shows while the user's crosshair switch is on and the bow is drawn,
/// and casts through the view the bow camera shows: GetRaycastHit on the first player's target
/// layer, GetRaycastDefault on any.
/// </summary>
public class CrossHair : AimCrossHair
{
    public static CrossHair ins;

    bool open;
    Image image;

    void Awake()
    {
        ins = this;
        playerType = PlayerType.FirstPlayer;
        crosshairTran = transform;
        image = GetComponent<Image>();
        open = UserSettings.ins.openCrossHair;
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    void Update()
    {
        mainCamera = BowCamera.ins.GetRenderCamera();
        image.enabled = open && GetOnlyShow() && ArmBow.ins && ArmBow.ins.IsCanShoot();
    }

    public bool GetOpen()
    {
        return open;
    }

    public RaycastHit GetRaycastDefault()
    {
        Ray ray = mainCamera.ScreenPointToRay(crosshairTran.position);
        Physics.Raycast(ray, out RaycastHit rayHit, 100);
        return rayHit;
    }
}
