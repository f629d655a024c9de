using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prize machine: a launch spins the wheel and unlocks a random locked item of the shop.
/// </summary>
public class PrizeMachineController : MonoBehaviour {
    public PrizeMachineTimer prizeMachineTimer;
    public SlotWheelController wheel;
    [HideInInspector]
    public bool processing;
    [HideInInspector]
    public GameObject wonItem;
    [HideInInspector]
    public SlotWheelController.SpinResult wonItemType;

    void Update () {
        UIController UI = GameController.instance.UI;
        UI.RefreshPrize();
        System.TimeSpan left = prizeMachineTimer.TimeLeft();
        UI.prizeStatusField.text = string.Format("{0:00}:{1:00}:{2:00}", (int) left.TotalHours, left.Minutes, left.Seconds);
    }

    public void Init () {
        processing = false;
    }

    /// <summary>
    /// Both launch buttons call this: the free one while the timer is ready, which restarts the
    /// timer, and the video one otherwise.
    /// </summary>
    public void Launch () {
        if (processing) {
            return;
        }
        UIController UI = GameController.instance.UI;
        List<GameObject> locked = new List<GameObject>();
        List<ShopController.ItemType> lockedTypes = new List<ShopController.ItemType>();
        foreach (ShopController.ItemType type in System.Enum.GetValues(typeof(ShopController.ItemType))) {
            foreach (GameObject item in UI.shopController.GetItems(type)) {
                if (!UI.shopController.IsUnlocked(item)) {
                    locked.Add(item);
                    lockedTypes.Add(type);
                }
            }
        }
        if (locked.Count == 0) {
            UI.OpenInfo(UIController.InfoType.ALL_UNLOCKED);
            return;
        }
        if (prizeMachineTimer.IsReady()) {
            prizeMachineTimer.Restart();
        }
        int won = Random.Range(0, locked.Count);
        wonItem = locked[won];
        wonItemType = (SlotWheelController.SpinResult) lockedTypes[won];
        UI.shopController.Unlock(wonItem);
        processing = true;
        wheel.Spin(wonItemType, () => {
            processing = false;
            UI.OpenInfo(UIController.InfoType.UNLOCKED_ITEM);
            UI.RefreshPrize();
        });
    }
}
