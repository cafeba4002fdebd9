/*
 * Shows one shop item at a time, chosen by a SKU string. LoadInfo does most of the work: it shows
 * the item's 3D model and reads the weapon's stats into text fields and slider targets. It also
 * fills the sight dropdown through LoadScopes and sets the attachment toggles, ownership, price
 * and equip state from ShopManager and PlayerDataManager. The Equip*, GoTo*, Prev and Next
 * handlers change a stored choice or the shown SKU, then call LoadInfo again, directly or through
 * Reload; Reload also runs on every ShopManager.Purchased event. Update then moves each stat
 * slider from its previous value to its new target over about one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ShopGoodsInfo : MonoBehaviour
{
    private const string LogPrefix = "ShopInfo ";

    /// <summary>
    /// Store data for the shown SKU; it stays null for the two default weapons, which are not
    /// looked up in ShopManager.
    /// </summary>
    private GoogleProductTemplate CurrentItemInfo;
    /// <summary>
    /// Weapon component of the matching good in AllGoodsLoader; it is replaced only when LoadInfo
    /// finds a good whose SKU matches.
    /// </summary>
    private Weapon               CurrentItem;

    /// <summary>
    /// SKU passed to the last LoadInfo; Reload, PurchaseThis, the Equip* handlers and Prev/Next all
    /// work from it.
    /// </summary>
    private string currentSKU;

    /// <summary>
    /// Three parallel lists rebuilt by LoadScopes, so index i in each describes the same dropdown
    /// option.
    /// </summary>
    private List<int>    SightsValues  = new List<int>();
    private List<string> SightsName    = new List<string>();
    private List<Sprite> SightsSprites = new List<Sprite>();

    [Header("Title")]
    public Text Title;

    public UnityEngine.GameObject AlreadyHave;

    [Header("Class & Slot")]
    public GameObject ClassSlot;
    public Text       Class;
    public Text       Slot;

    [Header("Extra")]
    public Dropdown   SightsDropdown;
    public GameObject BuySight;

    private int    SightCache               = 0;
    public  Sprite DefaultBlack;
    public  Sprite DefaultIron;
    public  Sprite DefaultOptical;

    public  Toggle     Silencer;
    public GameObject BuySilencer;
    public  Toggle     Laser;
    public GameObject BuyLaser;
    public  Toggle     Grenade;
    public GameObject BuyGrenade;

    [Header("Caliber")]
    public Text   Caliber;
    public Slider CaliberSlider;

    /// <summary>
    /// Each stat has a target (…value) and a start point (…value_old); Update moves the slider
    /// between the two using timer.
    /// </summary>
    private       float CaliberSlidervalue;
    private       float CaliberSlidervalue_old;
    /// <summary>
    /// MinValue and Scale are used only by the accuracy formula in LoadInfo.
    /// </summary>
    private const float MinValue = 10f;
    private const float Scale    = 0.2f;

    [Header("Accuracy")]
    public Text   Accuracy;
    public Slider AccuracySlider;

    private       float AccuracySlidervalue;
    private       float AccuracySlidervalue_old;
    private       float AccuracyPercentage;

    [Header("Distance")]
    public Text   Distance;
    public Slider DistanceSlider;

    private       float DistanceSlidervalue;
    private       float DistanceSlidervalue_old;

    [Header("FireRate")]
    public Text   FireRate;
    public Slider FireRateSlider;

    private       float FireRateSlidervalue;
    private       float FireRateSlidervalue_old;

    [Header("ReloadTime")]
    public Text   ReloadTime;
    public Slider ReloadTimeSlider;

    private       float ReloadTimeSlidervalue;
    private       float ReloadTimeSlidervalue_old;

    [Header("Ammunition")]
    public Text   Ammunition;
    public Slider AmmunitionSlider;

    private       float AmmunitionSlidervalue;
    private       float AmmunitionSlidervalue_old;

    [Header("Loudnes")]
    public Text   Loudnes;
    public Slider LoudnesSlider;

    private       float LoudnesSlidervalue;
    private       float LoudnesSlidervalue_old;

    [Header("Weight")]
    public Text   Weight;
    public Slider WeightSlider;

    private       float WeightSlidervalue;
    private       float WeightSlidervalue_old;

    private bool isPurchased;

    [Header("Equip")]
    public GameObject EquipButton;
    public Button     EquipButtonComponent;
    public Text       EquipTextComponent;

    [Header("Buy")]
    public GameObject BuyButton;
    public Text       PriceValue;

    /// <summary>
    /// Below zero the slider animation is idle; LoadInfo sets it to 0 to start a new run, and
    /// Update stops once it passes 0.99.
    /// </summary>
    private float timer = -1f;

    IEnumerator Start()
    {
        // Blanks every stat and zeroes every slider, so the first LoadInfo animates each bar up
        // from 0.
        Caliber.text          = string.Empty;
        CaliberSlider.value   = 0;
        Accuracy.text         = string.Empty;
        AccuracySlider.value  = 0;
        Distance.text         = string.Empty;
        DistanceSlider.value  = 0;
        FireRate.text         = string.Empty;
        FireRateSlider.value  = 0;
        ReloadTime.text       = string.Empty;
        ReloadTimeSlider.value = 0;
        Ammunition.text       = string.Empty;
        AmmunitionSlider.value = 0;
        Loudnes.text          = string.Empty;
        LoudnesSlider.value   = 0;
        Weight.text           = string.Empty;
        WeightSlider.value    = 0;
        // Every completed purchase reloads the current SKU, so ownership, buy buttons and toggles
        // refresh; OnDestroy removes this handler.
        ShopManager.GetInstance().Purchased          += Reload;

        SightsDropdown.onValueChanged.AddListener(EquipScope);
        // The toggle's bool is ignored; each Equip* handler reads the toggle's isOn itself.
        Silencer.onValueChanged.AddListener((a) => EquipSilencer());
        Laser.onValueChanged.AddListener((a) => EquipLaser());
        Grenade.onValueChanged.AddListener((a) => EquipGreande());

        // Waits one frame, so the first LoadInfo runs on the next frame rather than during Start.
        yield return null;
        LoadInfo(PlayerDataManager.HeavyWeapon);
    }

    void OnEnable()
    {
        // Hides the loader each time the panel is enabled.
        PlayServices.GetInstance().HideLoader();
    }

    void OnDestroy()
    {
        // Checks that ShopManager still exists before unsubscribing.
        if (ShopManager.GetInstance() != null)
        {
            ShopManager.GetInstance().Purchased                      -= Reload;
        }
    }

    void Reload()
    {
        LoadInfo(currentSKU);
    }

    /// <summary>
    /// Rebuilds the whole panel for one SKU. It is called again after every change the panel makes,
    /// so it must work when called on an already shown SKU.
    /// </summary>
    public void LoadInfo(string SKU)
    {
        currentSKU = SKU;
        AllGoodsLoader GoodsLoader = FindObjectOfType<AllGoodsLoader>();

        // Refresh runs before Goods is scanned.
        GoodsLoader.Refresh(SKU);

        // Shows only the matching good's 3D model and hides the rest. If no SKU matches,
        // CurrentItem keeps the weapon from the previous call.
        foreach (AllGoodsLoader.ShopItem good in GoodsLoader.Goods)
        {
            if (good.SKU == SKU)
            {
                CurrentItem = good.weapon;
                good.Root3D.SetActive(true);
            }
            else
            {
                good.Root3D.SetActive(false);
            }
            
        }
        // The two default weapons skip GetIAPinfo; they count as owned further down and show no
        // price.
        if (SKU != ShopManager.IAPid.defaultHeavyWeapon.ToString() && SKU != ShopManager.IAPid.defaultLightWeapon.ToString())
        {
            CurrentItemInfo = ShopManager.GetInstance().GetIAPinfo(SKU);
        }
        else
        {
            CurrentItemInfo = null;
        }

        // These four weapon calls all run before any stat, sight or attachment of CurrentItem is
        // read below.
        CurrentItem.LoadCSVData();
        CurrentItem.LoadExtra();
        CurrentItem.CalculateWeaponParameters();
        CurrentItem.SetSlot();

        // With one sight or none the dropdown is locked at index 0. A stored scope below -1 then
        // forces EquipScope to save the one sight; a weapon without sights has none to save.
        if (LoadScopes() <= 1)
        {
            SightsDropdown.interactable = false;
            SightsDropdown.value        = 0;

            if (PlayerDataManager.GetScope(SKU) < -1 && CurrentItem.Sights.Count > 0)
            {
                EquipScope();
            }
        }
        else
        {
            SightsDropdown.interactable = true;
            // A stored scope of 0 or more selects the option whose text matches that SightType
            // name. Setting value raises onValueChanged when it changes, which runs EquipScope.
            if (PlayerDataManager.GetScope(SKU) >= 0)
            {
                SightsDropdown.value = SightsDropdown.options.FindIndex(query => query.text == ((Weapon.SightType)PlayerDataManager.GetScope(SKU)).ToString());
            }
            else
            {
                // A stored scope of -1 shows the first option without saving it; anything below -1
                // also saves that first option through EquipScope.
                SightsDropdown.value = 0;
                if (PlayerDataManager.GetScope(SKU) < -1)
                {
                    EquipScope();
                }
            }
        }
        
        // Each attachment row is shown only if the weapon lists that attachment type; the parent
        // object is toggled, so the label hides with the toggle.
        Silencer.gameObject.transform.parent.gameObject.SetActive(CurrentItem.Attachments.Find(query => query.Type == Weapon.AttachmentType.Silencer) != null);
        Laser.gameObject.transform.parent.gameObject.SetActive(CurrentItem.Attachments.Find(query => query.Type == Weapon.AttachmentType.Laser) != null);
        Grenade.gameObject.transform.parent.gameObject.SetActive(CurrentItem.Attachments.Find(query => query.Type == Weapon.AttachmentType.GrenadeLauncher) != null);

        // Assigning isOn raises onValueChanged when the value changes, which runs the Equip*
        // handler and Reload. The second pass assigns the same values and raises nothing, so the
        // calls stop there.
        Silencer.isOn = PlayerDataManager.GetSilencer(SKU);
        Laser.isOn    = PlayerDataManager.GetLaser(SKU);
        Grenade.isOn  = PlayerDataManager.GetGrenadeLaucher(SKU);

        // An attachment can be switched only after its own IAP has been bought; otherwise its Buy
        // button is shown instead.
        Silencer.interactable = ShopManager.GetInstance().CheckIAP(ShopManager.IAPid.attachment_silencer.ToString());
        Laser.interactable    = ShopManager.GetInstance().CheckIAP(ShopManager.IAPid.attachment_laser_pointer.ToString());
        Grenade.interactable  = ShopManager.GetInstance().CheckIAP(ShopManager.IAPid.attachment_grenade_launcher.ToString());

        BuySilencer.SetActive(!Silencer.interactable);
        BuyLaser.SetActive(!Laser.interactable);
        BuyGrenade.SetActive(!Grenade.interactable);

        // Each stat row (two parents above the text) is hidden when the stat is not above
        // Mathf.Epsilon. The slider's current value becomes the animation start, so a reload part
        // way through an animation continues from where the bar is.
        Caliber.transform.parent.parent.gameObject.SetActive(CurrentItem.Caliber > Mathf.Epsilon);
        Caliber.text                                    = CurrentItem.Caliber.ToString("N");
        CaliberSlidervalue_old                          = CaliberSlider.value;
        CaliberSlidervalue                              = CurrentItem.Caliber;

        Accuracy.transform.parent.parent.gameObject.SetActive(CurrentItem.Spread > Mathf.Epsilon);
        // Maps spread onto 10 to 100: spread 0 gives 100, spread 5 gives 1/(5*0.2+1)*90+10 = 55,
        // and larger spreads move toward 10. The text shows the value truncated to an int.
        AccuracyPercentage                              = (1f / (CurrentItem.Spread * Scale + 1f) * 90f) + MinValue;
        Accuracy.text                            =      ((int)AccuracyPercentage).ToString();
        AccuracySlidervalue_old                         = AccuracySlider.value;
        AccuracySlidervalue                             = AccuracyPercentage;

        Distance.transform.parent.parent.gameObject.SetActive(CurrentItem.MaxRange > Mathf.Epsilon);
        Distance.text                                   = CurrentItem.MaxRange + "m";
        DistanceSlidervalue_old                         = DistanceSlider.value;
        DistanceSlidervalue                             = CurrentItem.MaxRange;

        FireRate.transform.parent.parent.gameObject.SetActive(CurrentItem.FireRate > Mathf.Epsilon);
        FireRate.text                                   = CurrentItem.FireRate.ToString();
        FireRateSlidervalue_old                         = FireRateSlider.value;
        FireRateSlidervalue                             = CurrentItem.FireRate;

        ReloadTime.transform.parent.parent.gameObject.SetActive(CurrentItem.ReloadTime > Mathf.Epsilon);
        ReloadTime.text                                 = CurrentItem.ReloadTime.ToString("N");
        ReloadTimeSlidervalue_old                       = ReloadTimeSlider.value;
        ReloadTimeSlidervalue                           = CurrentItem.ReloadTime;

        Ammunition.transform.parent.parent.gameObject.SetActive(CurrentItem.ClipSize > Mathf.Epsilon);
        // Shows clip size over total ammo: ClipSize 30 and MaxClips 4 give "30/120". When the
        // product is below Epsilon, for example MaxClips 0, it shows "30/∞" and the slider target
        // is 0.
        Ammunition.text                                 =
            CurrentItem.ClipSize + "/" +
            (CurrentItem.ClipSize                          *
             CurrentItem.MaxClips            <
             Mathf.Epsilon
                 ? "∞"
                 : (CurrentItem.ClipSize * CurrentItem.MaxClips).ToString());
        AmmunitionSlidervalue_old                       = AmmunitionSlider.value;
        AmmunitionSlidervalue                           = CurrentItem.ClipSize *
                                                          CurrentItem.MaxClips;

        // Loudness is the only row keyed on the slot instead of its own value; weapons with slot
        // None hide it.
        Loudnes.transform.parent.parent.gameObject.SetActive(CurrentItem.Slot != Weapon._Slot.None);
        Loudnes.text                                    = CurrentItem.Loudness.ToString("N");
        LoudnesSlidervalue_old                          = LoudnesSlider.value;
        LoudnesSlidervalue                              = CurrentItem.Loudness;

        Weight.transform.parent.parent.gameObject.SetActive(CurrentItem.Weight > Mathf.Epsilon);
        Weight.text                                     = CurrentItem.Weight.ToString("N");
        WeightSlidervalue_old                           = WeightSlider.value;
        WeightSlidervalue                               = CurrentItem.Weight;

        // The default light and heavy weapons count as owned without an IAP check.
        isPurchased = (SKU == ShopManager.IAPid.defaultLightWeapon.ToString() ||
                       SKU == ShopManager.IAPid.defaultHeavyWeapon.ToString() ||
                       ShopManager.GetInstance().CheckIAP(SKU));

        Title.text = CurrentItem.WeaponName;
        AlreadyHave.SetActive(isPurchased);
        ClassSlot.SetActive(CurrentItem.WeaponClass != Weapon.WeaponClassType.Attachment);
        Class.text = CurrentItem.WeaponClass.ToString();
        // The displayed English text doubles as the localization term, here and for Slot and the
        // equip label.
        Class.GetComponent<Localize>().SetTerm(Class.text);
        // Keeps the first five letters of the slot name: LightWeapon becomes "Light", HeavyWeapon
        // becomes "Heavy"; slot None shows nothing.
        Slot.text = CurrentItem.Slot == Weapon._Slot.None
            ? string.Empty
            : CurrentItem.Slot.ToString().Substring(0, 5);
        Slot.GetComponent<Localize>().SetTerm(Slot.text);

        BuyButton.SetActive(!isPurchased);

        if (CurrentItemInfo != null)
        {
            // Keeps the first run of digits with its "." or "," separated groups, so "$1,234.56"
            // gives "1,234.56", and appends the currency code. For default weapons the price text
            // is left as it was, but BuyButton is hidden for them.
            var priceValue = Regex.Match(CurrentItemInfo.price, "[0-9]+([\\.\\,][0-9]+)*").Value;
            PriceValue.text = priceValue + " " + CurrentItemInfo.priceCurrencyCode;
        }

        // Equip is offered only for owned items whose SKU does not name a scope or attachment.
        if (isPurchased    &&
            SKU.Contains("scope")      == false &&
            SKU.Contains("attachment") == false
        )
        {
            EquipButton.SetActive(true);
        }
        else
        {
            EquipButton.SetActive(false);
        }

        // Equipping is blocked when the SKU already sits in either weapon slot; the label then
        // reads "Armed".
        EquipButtonComponent.interactable = PlayerDataManager.LightWeapon != SKU && PlayerDataManager.HeavyWeapon != SKU;

        EquipTextComponent.text = EquipButtonComponent.interactable ? "Equip" : "Armed";
        EquipTextComponent.GetComponent<Localize>().SetTerm(EquipTextComponent.text);

        // Restarts the slider animation in Update.
        timer = 0;
    }

    /// <summary>
    /// Rebuilds the dropdown options from the weapon's sights and returns the weapon's sight count,
    /// not the number of options. Sights none, optical and iron are always listed with a default
    /// sprite. Any other sight type is listed only if the SKU "scope_" plus its type name has been
    /// bought. That sight uses the matching good's Icon2D, or DefaultBlack if no good matches.
    /// </summary>
    int LoadScopes()
    {
        SightsName.Clear();
        SightsValues.Clear();
        SightsSprites.Clear();
        BuySight.SetActive(false);

        SightsDropdown.gameObject.SetActive(CurrentItem.Sights.Count > 0);
        SightsDropdown.interactable = CurrentItem.Sights.Count > 1;

        // With no sights the dropdown is hidden, and 0 is returned before the option list is
        // touched.
        if (CurrentItem.Sights.Count == 0)
        {
            return 0;
        }

        foreach (Weapon.Sight sight in CurrentItem.Sights)
        {
            if (sight.Type == Weapon.SightType.none)
            {
                SightsName.Add("none");
                SightsValues.Add((int)sight.Type);
                SightsSprites.Add(DefaultBlack);
            }
            else if (sight.Type == Weapon.SightType.optical)
            {
                SightsName.Add("optical");
                SightsValues.Add((int)sight.Type);
                SightsSprites.Add(DefaultOptical);
            }
            else if (sight.Type == Weapon.SightType.iron)
            {
                SightsName.Add("iron");
                SightsValues.Add((int)sight.Type);
                SightsSprites.Add(DefaultIron);
            }
            else if (ShopManager.GetInstance().CheckIAP("scope_" + sight.Type))
            {
                SightsName.Add(sight.Type.ToString());
                SightsValues.Add((int)sight.Type);

                AllGoodsLoader.ShopItem itemShop = FindObjectOfType<AllGoodsLoader>().Goods
                    .Find(query => query.SKU == "scope_" + sight.Type);
                SightsSprites.Add(itemShop == null ? DefaultBlack : itemShop.Icon2D);
            }
        }

        // BuySight appears when at least one sight was left out. For example, two sights with one
        // unbought scope give one option and a return value of 2.
        BuySight.SetActive(CurrentItem.Sights.Count != SightsName.Count);

        var dropdownList = new List<Dropdown.OptionData>();
        for (int i = 0; i < SightsValues.Count; i++)
        {
            dropdownList.Add(new Dropdown.OptionData(SightsName[i], SightsSprites[i]));
        }

        SightsDropdown.options = dropdownList;

        return CurrentItem.Sights.Count;
    }

    /// <summary>
    /// Starts the purchase of the shown SKU; the Purchased event then reloads the panel.
    /// </summary>
    public void PurchaseThis()
    {
        ShopManager.GetInstance().Purchase(currentSKU);
    }

    /// <summary>
    /// The GoTo* methods switch the panel to the shop page of an attachment or scope.
    /// </summary>
    public void GoToSilencer()
    {
        LoadInfo(ShopManager.IAPid.attachment_silencer.ToString());
    }

    public void GoToLaser()
    {
        LoadInfo(ShopManager.IAPid.attachment_laser_pointer.ToString());
    }

    public void GoToGrenade()
    {
        LoadInfo(ShopManager.IAPid.attachment_grenade_launcher.ToString());
    }

    /// <summary>
    /// Opens the page of the first sight whose "scope_" SKU is not owned; if every one is owned,
    /// nothing happens.
    /// </summary>
    public void GoToSight()
    {
        foreach (Weapon.Sight sight in CurrentItem.Sights)
        {
            if (ShopManager.GetInstance().CheckIAP("scope_" + sight.Type) == false)
            {
                LoadInfo("scope_" + sight.Type);
                return;
            }
        }
    }

    /// <summary>
    /// Puts the shown weapon into the slot that matches its type; weapons with any other slot
    /// change nothing. Reload then turns the button to "Armed".
    /// </summary>
    public void EquipThis()
    {
        Debug.Log(CurrentItem.Slot);
        PlayServices.GetInstance().ShowLoader("Loading...", false, 0);
        if (CurrentItem.Slot == Weapon._Slot.LightWeapon)
        {
            Debug.Log(LogPrefix + "Set " + currentSKU + " as light weapon");
            PlayerDataManager.LightWeapon = currentSKU;
        }

        if (CurrentItem.Slot == Weapon._Slot.HeavyWeapon)
        {
            Debug.Log(LogPrefix + "Set " + currentSKU + " as heavy weapon");
            PlayerDataManager.HeavyWeapon = currentSKU;
        }

        PlayServices.GetInstance().HideLoader();
        Reload();
    }

    /// <summary>
    /// The int argument from the dropdown event is not used; the selection is read from
    /// SightsDropdown.value. Enum.Parse needs the option text to be an exact SightType name, which
    /// LoadScopes supplies.
    /// </summary>
    void EquipScope(int value = 0)
    {
        PlayServices.GetInstance().ShowLoader("Loading...", false, 0);

        // Option texts are enum names built by LoadScopes; a text containing "Option" is skipped,
        // and that path hides the loader before it returns.
        if (SightsDropdown.options[SightsDropdown.value].text.Contains("Option") == false)
        {
            Weapon.SightType sightToEquip = (Weapon.SightType)Enum.Parse(typeof(Weapon.SightType),
                SightsDropdown.options[SightsDropdown.value].text);
            // Saves and reloads only when the choice differs from the stored one. This stops the
            // dropdown assignment made inside LoadInfo from calling Reload again.
            if (PlayerDataManager.GetScope(currentSKU) != (int)sightToEquip)
            {
                PlayerDataManager.SetScope(currentSKU, (int)sightToEquip);
                Reload();
            }
        }
        else
        {
            PlayServices.GetInstance().HideLoader();
            return;
        }

        PlayServices.GetInstance().HideLoader();
    }

    /// <summary>
    /// Toggles inside hidden rows are ignored, so weapons without a silencer never write a silencer
    /// setting. Reload runs even when nothing was saved.
    /// </summary>
    void EquipSilencer()
    {
        if(Silencer.gameObject.activeInHierarchy == false)
        {
            return;
        }

        PlayServices.GetInstance().ShowLoader("Loading...", false, 0);
        if (PlayerDataManager.GetSilencer(currentSKU) != Silencer.isOn)
        {
            PlayerDataManager.SetSilencer(currentSKU, Silencer.isOn);
        }

        PlayServices.GetInstance().HideLoader();

        Reload();
    }

    /// <summary>
    /// Saved under the key SKU plus "_laser" through SetPrefs, and read back with GetLaser.
    /// </summary>
    void EquipLaser()
    {
        if (Laser.gameObject.activeInHierarchy == false)
        {
            return;
        }

        PlayServices.GetInstance().ShowLoader("Loading...", false, 0);
        if (PlayerDataManager.GetLaser(currentSKU) != Laser.isOn)
        {
            PlayerDataManager.SetPrefs(currentSKU + "_laser", Laser.isOn);
        }

        PlayServices.GetInstance().HideLoader();

        Reload();
    }

    /// <summary>
    /// Saved under the key SKU plus "_grenade" through SetPrefs, and read back with
    /// GetGrenadeLaucher.
    /// </summary>
    void EquipGreande()
    {
        if (Grenade.gameObject.activeInHierarchy == false)
        {
            return;
        }

        PlayServices.GetInstance().ShowLoader("Loading...", false, 0);
        if (PlayerDataManager.GetGrenadeLaucher(currentSKU) != Grenade.isOn)
        {
            PlayerDataManager.SetPrefs(currentSKU + "_grenade", Grenade.isOn);
        }

        PlayServices.GetInstance().HideLoader();

        Reload();
    }

    void Update()
    {
        // Timer advances by frame time, so the sliders take about one second to reach their
        // targets. Mathf.Lerp limits t to 1, so a last step past 1 still stops at the target.
        if (timer < 0f || timer > 0.99f)
        {
            return;
        }
        timer += Time.deltaTime;

        CaliberSlider.value                             = Mathf.Lerp(CaliberSlidervalue_old,     CaliberSlidervalue,     timer);
        AccuracySlider.value                            = Mathf.Lerp(AccuracySlidervalue_old,    AccuracySlidervalue,    timer);
        DistanceSlider.value                            = Mathf.Lerp(DistanceSlidervalue_old,    DistanceSlidervalue,    timer);
        FireRateSlider.value                            = Mathf.Lerp(FireRateSlidervalue_old,    FireRateSlidervalue,    timer);
        ReloadTimeSlider.value                          = Mathf.Lerp(ReloadTimeSlidervalue_old,  ReloadTimeSlidervalue,  timer);
        AmmunitionSlider.value                          = Mathf.Lerp(AmmunitionSlidervalue_old,  AmmunitionSlidervalue,  timer);
        LoudnesSlider.value                             = Mathf.Lerp(LoudnesSlidervalue_old,     LoudnesSlidervalue,     timer);
        WeightSlider.value                              = Mathf.Lerp(WeightSlidervalue_old,      WeightSlidervalue,      timer);
    }

    /// <summary>
    /// Moves to the previous good in AllGoodsLoader order, wrapping from the first good to the
    /// last. If the current SKU is not found, index -1 also wraps to the last good.
    /// </summary>
    public void Prev()
    {
        AllGoodsLoader.ShopItem[] allGoods = FindObjectOfType<AllGoodsLoader>().Goods.ToArray();
        int                       selectedIndex = -1;

        for (int i = 0; i < allGoods.Length; i++)
        {
            if (allGoods[i].SKU == currentSKU)
            {
                selectedIndex = i;
                break;
            }
        }

        if (selectedIndex - 1 < 0)
        {
            selectedIndex = allGoods.Length - 1;
        }
        else
        {
            selectedIndex--;
        }

        LoadInfo(allGoods[selectedIndex].SKU);
    }

    /// <summary>
    /// Moves to the next good, wrapping from the last good to the first. If the current SKU is not
    /// found, index -1 becomes 0, the first good.
    /// </summary>
    public void Next()
    {
        AllGoodsLoader.ShopItem[] allGoods = FindObjectOfType<AllGoodsLoader>().Goods.ToArray();
        int                       selectedIndex = -1;

        for (int i = 0; i < allGoods.Length; i++)
        {
            if (allGoods[i].SKU == currentSKU)
            {
                selectedIndex = i;
                break;
            }
        }

        if (selectedIndex + 1 > allGoods.Length - 1)
        {
            selectedIndex = 0;
        }
        else
        {
            selectedIndex++;
        }

        LoadInfo(allGoods[selectedIndex].SKU);
    }
}
