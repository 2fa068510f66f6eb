/*
 * Shows the boss's and the player's fame tier icons. SetupTierImages destroys icons left from a
 * previous call, then instantiates prefabs named "FameTiers/FameTier_" plus each tier's enum name.
 * Each icon is parented under its node while keeping its local transform.
 */
using UnityEngine;
using Zenject;

public class BossInitManager : MonoBehaviour {
    [Inject] GameInstantiator instantiator;

    [SerializeField] Transform BossTierNode;
    [SerializeField] Transform MyTierNode;

    GameObject myTierImg, bossTierImg;

    public void SetupTierImages(TierID boss, TierID my) {
        if (myTierImg != null) Destroy(myTierImg);
        if (bossTierImg != null) Destroy(bossTierImg);

        bossTierImg = instantiator.Instantiate("FameTiers/FameTier_" + boss.ToString());
        bossTierImg.transform.SetParent(BossTierNode, false);
        myTierImg = instantiator.Instantiate("FameTiers/FameTier_" + my.ToString());
        myTierImg.transform.SetParent(MyTierNode, false);
    }
}
