/*
 * Keeps the shop's three item lists, builds one button per item in each tab, and remembers which
 * item of each kind is selected and which are unlocked. Init builds the tabs and reads each stored
 * selection from PlayerPrefs. A click on an unlocked item goes through Apply, which stores the
 * choice, has GameController put it on the ball, hoop or net, and refreshes the lock and selection
 * marks of every tab. Item names serve as the keys both for selections and for unlocks in Storage.
 */
using UnityEngine;

/// <summary>
/// The shop of balls, hoops and nets. The first item of each list is unlocked from the start, the
/// others once the prize machine has unlocked them. Each tab holds one button per item, in list
/// order, with a lock at child 0 and a selection mark at child 1.
/// </summary>
public class ShopController : MonoBehaviour {
    public enum ItemType {BALL, HOOP, NET};
    public enum TryAttemptState {NONE, STARTED, FINISHED};

    public GameObject[] balls;
    public GameObject[] hoops;
    public GameObject[] nets;
    public GameObject itemButtonPrefab;
    public GameObject ballsTab;
    public GameObject hoopsTab;
    public GameObject netsTab;

    [HideInInspector]
    public GameObject selectedBall;
    [HideInInspector]
    public GameObject selectedHoop;
    [HideInInspector]
    public GameObject selectedNet;
    /// <summary>
    /// A click on a locked item sets tryCandidate and its type; GameController moves tryState from
    /// STARTED to FINISHED at game over.
    /// </summary>
    [HideInInspector]
    public GameObject tryCandidate;
    [HideInInspector]
    public ItemType tryCandidateType;
    [HideInInspector]
    public TryAttemptState tryState;

    public void Init () {
        InitTab(ItemType.BALL, ballsTab);
        InitTab(ItemType.HOOP, hoopsTab);
        InitTab(ItemType.NET, netsTab);
        // Selections are read from PlayerPrefs and fall back to the first item of each list.
        selectedBall = GetStoredSelection(ItemType.BALL);
        selectedHoop = GetStoredSelection(ItemType.HOOP);
        selectedNet = GetStoredSelection(ItemType.NET);
    }

    private void InitTab (ItemType type, GameObject tab) {
        GameObject[] items = GetItems(type);
        for (int i = 0; i < items.Length; i++) {
            GameObject item = items[i];
            GameObject button = Instantiate(itemButtonPrefab);
            button.name = item.name;
            button.transform.SetParent(tab.transform);
            // Three buttons per row, 150 apart: index 4 sits at (0, -245).
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(-150 + 150 * (i % 3), -95 - 150 * (i / 3));
            // item and type are declared inside the loop, so each listener keeps its own item.
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate () {
                Click(item, type);
            });
        }
    }

    private GameObject GetStoredSelection (ItemType type) {
        GameObject[] items = GetItems(type);
        // Read under selected plus the type name, such as selectedBALL; a stored name that is not
        // in the list falls back to the first item.
        string itemName = PlayerPrefs.GetString("selected" + type, items[0].name);
        return System.Array.Find(items, item => item.name == itemName) ?? items[0];
    }

    public GameObject[] GetItems (ItemType type) {
        if (type == ItemType.BALL) {
            return balls;
        }
        // Any type other than BALL and HOOP gets the nets.
        return type == ItemType.HOOP ? hoops : nets;
    }

    public bool IsUnlocked (GameObject item) {
        // Any item other than these first ones is unlocked when Storage holds true under unlocked
        // plus its name, such as unlockedball2.
        return item == balls[0] || item == hoops[0] || item == nets[0] || Storage.GetBool("unlocked" + item.name);
    }

    public void Unlock (GameObject item) {
        // Saves 1, which IsUnlocked reads back through GetBool; the lock marks only change at the
        // next RefreshShop.
        Storage.Save("unlocked" + item.name, 1);
    }

    /// <summary>
    /// An unlocked item is equipped; a locked one opens its info with Try.
    /// </summary>
    private void Click (GameObject item, ItemType type) {
        if (IsUnlocked(item)) {
            Apply(item.name, type);
            return;
        }
        // Remembers the item and its type so that the info panel can offer a try of it.
        tryCandidate = item;
        tryCandidateType = type;
        GameController.instance.UI.OpenInfo(UIController.InfoType.LOCKED_ITEM);
    }

    public void Apply (string itemName, ItemType type) {
        // Looks the item up by name within its own list only.
        GameObject item = System.Array.Find(GetItems(type), candidate => candidate.name == itemName);
        // The choice is saved before it is applied, so the next Init restores it.
        PlayerPrefs.SetString("selected" + type, itemName);
        PlayerPrefs.Save();
        if (type == ItemType.BALL) {
            selectedBall = item;
            GameController.instance.ApplyBall();
        } else if (type == ItemType.HOOP) {
            selectedHoop = item;
            GameController.instance.ApplyHoop();
        } else {
            selectedNet = item;
            GameController.instance.ApplyNet();
        }
        RefreshShop();
    }

    public void RefreshShop () {
        RefreshTab(ballsTab, balls, selectedBall);
        RefreshTab(hoopsTab, hoops, selectedHoop);
        RefreshTab(netsTab, nets, selectedNet);
    }

    private void RefreshTab (GameObject tab, GameObject[] items, GameObject selected) {
        for (int i = 0; i < items.Length; i++) {
            // Button i of a tab belongs to item i, because InitTab added the buttons in list
            // order.
            Transform button = tab.transform.GetChild(i);
            button.GetChild(0).gameObject.SetActive(!IsUnlocked(items[i]));
            button.GetChild(1).gameObject.SetActive(items[i] == selected);
        }
    }

    /// <summary>
    /// The unlocked share of all items, from 0 to 1.
    /// </summary>
    public float GetUnlockedPercent () {
        int unlocked = 0;
        int total = 0;
        foreach (ItemType type in System.Enum.GetValues(typeof(ItemType))) {
            foreach (GameObject item in GetItems(type)) {
                total++;
                if (IsUnlocked(item)) {
                    unlocked++;
                }
            }
        }
        // 1f makes this a float division: 4 of 9 unlocked gives about 0.444, and with no items at
        // all the result is NaN.
        return 1f * unlocked / total;
    }
}
