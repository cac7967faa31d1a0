/*
 * Normal page with no logic of its own that only loads the KudanAR tip prefab.
 */
using UnityEngine;

using TinyTeam.UI;
using GarlaLia;
using UnityEngine.UI;

namespace GarlaLia {
    public class KudanARTxtTipPage : TTUIPage {

        public KudanARTxtTipPage()
            : base(UIType.Normal, UIMode.DoNothing, UICollider.None) {

            uiPath = "UIPrefab/TipPrefab/KudanAR_Tip";
        }

    }
}
