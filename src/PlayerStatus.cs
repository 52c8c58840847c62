/*
 * Holds the player's coin, key and potion counts and pushes each new count to its Inventory
 * display. Picking up a potion also dilutes the acid through the AcidManager on the same object.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour
{
    private AcidManager acidManager;
    [SerializeField] private Inventory coinText;
    [SerializeField] private Inventory keyText;
    [SerializeField] private Inventory potionText;

    private int coin;
    private int key;
    private int potion;

    public void AddCoin()
    {
        coin++;
        coinText.SetValue(coin);
    }

    public bool UseCoin(int num)
    {
        // Too few coins leaves the count unchanged and returns false.
        if(coin < num)
        {
            return false;
        }
        coin -= num;
        coinText.SetValue(coin);
        return true;
    }

    public void ItemGet(string keycode)
    {
        switch(keycode)
        {
            case "Key":
                // The prefix increment passes the updated count to the display. Unknown keycodes
                // fall through with no effect.
                keyText.SetValue(++key);
                break;

            case "Potion":
                potionText.SetValue(++potion);
                if(acidManager == null)
                {
                    // Fetched on first use and kept afterwards.
                    acidManager = GetComponent<AcidManager>();
                }
                acidManager.DeluteAcidDensity();
                break;
        }
    }

    public bool UseKey()
    {
        if(key == 0)
        {
            return false;
        }
        keyText.SetValue(--key);
        return true;
    }
}
