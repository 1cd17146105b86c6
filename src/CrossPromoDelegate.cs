/*
 * Collects square cross-promo entries as the GPC manager reports ready placements, and hands them
 * out one at a time in rotation. SdkReady must run first: it creates the list, finds the
 * GPCManager among the global manager's children and requests the square placement. PlacementReady
 * relies on that state to append info for placements named after the square id. The other
 * callbacks only log.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossPromoDelegate : GPCManager.GPCDelegate {

    #region crosspromo

    GPCPlacement squareVideoPlacement;
    GPCManager manager;
    public List<GPCPlacement.SquareInfos> squareVideoInfos;
    /// <summary>
    /// Position of the next entry GetSquareVideoInfo will return.
    /// </summary>
    int squareVideoIndex = 0;
    /// <summary>
    /// Name that links the placement created in SdkReady to the ready callback.
    /// </summary>
    string squareId = "homescreen_square";

    public void SdkReady() {
        Debug.Log("CROSSPROMO sdk ready");
        squareVideoInfos = new List<GPCPlacement.SquareInfos>();
        manager = GlobalManager.GetInstance().GetComponentInChildren<GPCManager>();
        squareVideoPlacement = manager.CreateSquareVideoPlacement(squareId);
    }

    public GPCPlacement.SquareInfos GetSquareVideoInfo() {
        // Returns null before SdkReady or before any square placement became ready.
        if(squareVideoInfos == null || squareVideoInfos.Count == 0) {
            return null;
        }
        GPCPlacement.SquareInfos squareInfo = squareVideoInfos[squareVideoIndex];
        // Wraps around: with three entries, successive calls return index 0, 1, 2, 0.
        squareVideoIndex = squareVideoIndex < squareVideoInfos.Count - 1 ? squareVideoIndex + 1 : 0;
        return squareInfo;
    }

    public void PlacementReady(GPCPlacement readyPlacement) {
        Debug.Log("++++++++++++++++Placement " + readyPlacement.GetName() + " is ready " + manager + "  --  " + readyPlacement.IsNative());

        // Placements with other names are logged and ignored.
        if(readyPlacement.GetName() == squareId) {
            squareVideoPlacement = readyPlacement;
            this.squareVideoInfos.Add(manager.GetSquareVideoInfos(readyPlacement));
        }
    }

    public void WillShowAd(GPCPlacement placement) {
        Debug.Log("Ad " + placement.GetName() + " will be displayed");
    }

    public void DidShowAd(GPCPlacement placement) {
        Debug.Log("Ad " + placement.GetName() + " is displayed");
    }

    public void DidClickOnAd(GPCPlacement placement) {
        Debug.Log("User clicked on ad " + placement.GetName());
    }

    public void DidCloseAd(GPCPlacement placement) {
        Debug.Log("User cancelled ad " + placement.GetName());
    }

    #endregion
}
