/*
 * Colliderless pop-up that only names its scan-line prefab; all behavior comes from TTUIPage.
 */
using DG.Tweening;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;
namespace GarlaLia
{
    public class ScanLineTipPage: TTUIPage
    {
        public ScanLineTipPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
        {
            uiPath = "UIPrefab/TipPrefab/ScanLine";
        }
    }
}
