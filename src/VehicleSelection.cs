/*
 * Drives a vehicle picker screen. On enable it reads the coin balance and the per-vehicle unlock
 * flags from PlayerPrefs. UI buttons then call SelectVehicle, BuyVehicle and Continue to show, buy
 * and confirm a vehicle by index. The shared index currentVehicle picks the price, the sprite and
 * the stat bar targets, and Update eases the bars toward those targets each frame. Purchases write
 * the coins and the Vehicle<i> key back to PlayerPrefs, and Continue stores the chosen index
 * before switching panels according to the saved mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleSelection : MonoBehaviour
{
    //***Private Variables***
    int currentVehicle;
    int currentVehicleSelected;
    int coins;

    //***Public Variables***
    public GameObject selectButton;
    public GameObject buyButton;
    public GameObject modeSelectionPanel;
    public GameObject levelSelectionPanel;
    public GameObject notEnoughCashPanel;
    public GameObject storePanel;
    public GameObject opponentPanel;
    public GameObject[] vehiclesChildImages;
   
    public Image raceFillBar;
    public Image brakeFillBar;
    public Image handlingFillBar;
    public Text priceText;
    public Text coinsText;
    [HideInInspector]
    public bool[] vehiclesUnlocked;
    public int[] prices;
    public float[] race;
    public float[] brake;
    public float[] handling;

    public Animator vehicleAnimator;

    public Image vehicleImage;
    public Sprite[] vehicleSprites;
    public ScrollRect scrollRect;

    private void OnEnable()
    {
        coins = PlayerPrefs.GetInt("Coins");
        coinsText.text = coins.ToString();
        // The flag array is sized from vehiclesChildImages, so any index passed to SelectVehicle
        // must also be valid in vehicleSprites, prices, race, brake and handling.
        vehiclesUnlocked = new bool[vehiclesChildImages.Length];
        for (int i = 0; i < vehiclesUnlocked.Length; i++)
        {
            // A stored 0, which is also what GetInt returns for a missing key, means locked, and
            // any other value means unlocked.
            if (PlayerPrefs.GetInt("Vehicle" + i) == 0)
            {
                vehiclesUnlocked[i] = false;
            }

            else
            {
                vehiclesUnlocked[i] = true;
            }
        }

        for (int i = 0; i < vehiclesUnlocked.Length; i++)
        {
            if (PlayerPrefs.GetInt("Vehicle" + i) == 0)
            {
                vehiclesUnlocked[i] = false;
            }

            else
            {
                vehiclesUnlocked[i] = true;
            }
        }

        // Vehicle 0 is unlocked regardless of what PlayerPrefs holds.
        vehiclesUnlocked[0] = true;
    }
    void Awake()
    {
        vehiclesUnlocked = new bool[prices.Length];
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame a bar moves 5% of the remaining gap toward the current vehicle's stat. For
        // example, going from 0 toward 0.8 the fill reads 0.04, then 0.078, so it eases in rather
        // than jumping.
        raceFillBar.fillAmount = Mathf.Lerp(raceFillBar.fillAmount, race[currentVehicle], 0.05f);
        brakeFillBar.fillAmount = Mathf.Lerp(brakeFillBar.fillAmount, brake[currentVehicle], 0.05f);
        handlingFillBar.fillAmount = Mathf.Lerp(handlingFillBar.fillAmount, handling[currentVehicle], 0.05f);
    }

    public void SelectVehicle(int i)
    {
        for (int j = 0; j < vehiclesChildImages.Length; j++)
        {
            vehiclesChildImages[j].SetActive(false);
        }
        vehiclesChildImages[i].SetActive(true);
        
        // Rebind resets the animator so the newly shown vehicle's animation starts from its
        // initial state.
        vehicleAnimator.Rebind();
        currentVehicle = i;
        vehicleImage.sprite = vehicleSprites[currentVehicle];
        if (vehiclesUnlocked[currentVehicle])
        {
            selectButton.SetActive(true);
            buyButton.SetActive(false);
        }
        else
        {
            selectButton.SetActive(false);
            buyButton.SetActive(true);
            priceText.text = "Buy: " + prices[currentVehicle].ToString();
        }
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void BuyVehicle()
    {
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);

        // A price equal to the balance is enough, and the unlock and the spent coins are saved
        // straight to PlayerPrefs.
        if (coins >= prices[currentVehicle])
        {
            vehiclesUnlocked[currentVehicle] = true;
            PlayerPrefs.SetInt("Vehicle" + currentVehicle, 1);
            coins -= prices[currentVehicle];
            PlayerPrefs.SetInt("Coins", coins);
            coinsText.text = coins.ToString();
            buyButton.SetActive(false);
            selectButton.SetActive(true);
            SoundManager.instance.PlayOneShotClip(SoundManager.instance.purchaseClip);
        }
        else
        {
            notEnoughCashPanel.SetActive(true);
        }
        
    }

    public void OpenStore()
    {
        storePanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);

    }

    public void Back()
    {
        this.gameObject.SetActive(false);
        modeSelectionPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);

    }


    public void CloseNotEnoughCashPanel()
    {
        notEnoughCashPanel.SetActive(false);
    }

    /// <summary>
    /// Unlocks every vehicle in memory only and switches the shown button to select; nothing is
    /// written to PlayerPrefs here.
    /// </summary>
    public void VehiclesPurchased()
    {
        buyButton.SetActive(false);
        selectButton.SetActive(true);
        for (int i = 0; i < vehiclesUnlocked.Length; i++)
        {

            vehiclesUnlocked[i] = true;
        }
    }

    public void Continue()
    {
        int mode = PlayerPrefs.GetInt("Mode");
        PlayerPrefs.SetInt("CurrentVehicle", currentVehicle);
        // Mode 0 opens the opponent panel and sets CurrentLevel to 10, while any other mode goes
        // to level selection.
        if (mode == 0)
        {
            this.gameObject.SetActive(false);
            opponentPanel.SetActive(true);
            PlayerPrefs.SetInt("CurrentLevel", 10);
        }
        else
        {
            this.gameObject.SetActive(false);
            levelSelectionPanel.SetActive(true);
            SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
        }
        
    }

    public void Left()
    {
        var pos = scrollRect.content.position;
        // Moving the content right by a fixed 300 units per press reveals items to the left, and
        // Right does the opposite; neither clamps to the content bounds.
        pos.x += 300f;
        scrollRect.content.position = pos;
        
    }

    public void Right()
    {
        var pos = scrollRect.content.position;
        pos.x -= 300f;
        scrollRect.content.position = pos;
        
    }
}
