using UnityEngine;

/// <summary>
/// FruitMaster's link to the smart bow: while the scene runs, the bow aims and shoots in the game
/// (GamingManager takes its aim and shot events) instead of driving the simulated mouse.
/// </summary>
public class ValsaNiaManager : MonoBehaviour
{
    private void Start()
    {
        SimulateMouseController.ins?.RemoveOpenLocker("NotGame");
    }
}
