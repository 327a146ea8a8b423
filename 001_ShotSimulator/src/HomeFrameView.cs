/*
 * Declares an empty view type based on ViewBase; its constructor does nothing, so all of its
 * behavior comes from ViewBase.
 */
using System;
using BlurEffect;
using DevionGames.UIWidgets;
using DG.Tweening;
using JCEngineCore;
using VelnoVel;
using VelnoVel.LocalRestful;
using MB0_HitNum;
using Newtonsoft.Json.Linq;
using o0Localization;
using SimpleJSON;
using SRF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using V;
using Random = UnityEngine.Random;

public class HomeFrameView : ViewBase
{
    public HomeFrameView()
    {
    }
}
