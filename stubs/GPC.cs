// Stand-in for the GPC cross-promotion SDK. There is no ad server: a placement is ready only when a
// test or a try hands it square infos with MakeSquareReady; a click on it is printed and passed to
// the delegate.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GPCPlacement
{
    internal string name;
    internal SquareInfos infos;

    public class SquareInfos
    {
        public string title;
        public string app_name;
        public string button;
        public string video_url;
        public bool exclamation;
    }

    public string GetName() { return name; }
    public bool IsNative() { return true; }
}

public class GPCManager : MonoBehaviour
{
    public interface GPCDelegate
    {
        void SdkReady();
        void PlacementReady(GPCPlacement readyPlacement);
        void WillShowAd(GPCPlacement placement);
        void DidShowAd(GPCPlacement placement);
        void DidClickOnAd(GPCPlacement placement);
        void DidCloseAd(GPCPlacement placement);
    }

    static GPCPlacement.SquareInfos readySquare;
    static GPCManager current;
    GPCDelegate gpcDelegate;
    List<GPCPlacement> placements = new List<GPCPlacement>();

    // Hands the SDK its delegate; the SDK answers that it is ready.
    public void SetDelegate(GPCDelegate gpcDelegate)
    {
        current = this;
        this.gpcDelegate = gpcDelegate;
        gpcDelegate.SdkReady();
    }

    public GPCPlacement CreateSquareVideoPlacement(string placementId)
    {
        var placement = new GPCPlacement { name = placementId };
        placements.Add(placement);
        if (readySquare != null) Ready(placement);
        return placement;
    }

    void Ready(GPCPlacement placement)
    {
        placement.infos = readySquare;
        gpcDelegate.PlacementReady(placement);
    }

    public GPCPlacement.SquareInfos GetSquareVideoInfos(GPCPlacement placement) { return placement.infos; }

    public void HandleVideoClick(GPCPlacement.SquareInfos squareInfos)
    {
        Console.WriteLine("[gpc] clicked " + squareInfos.app_name);
        foreach (GPCPlacement p in placements)
            if (p.infos == squareInfos) gpcDelegate.DidClickOnAd(p);
    }

    // What a test or a try calls to have something to promote.
    public static void MakeSquareReady(GPCPlacement.SquareInfos infos)
    {
        readySquare = infos;
        if (current)
            foreach (GPCPlacement p in current.placements) current.Ready(p);
    }

    internal static void Clear()
    {
        readySquare = null;
        current = null;
    }
}
