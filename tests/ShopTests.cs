/*
 * Drives the shop screen through the test harness and checks what it shows. OpenShop starts a
 * fresh game, marks the given SKUs as owned in the purchase manager and waits briefly. Show taps
 * Next until a title appears. Each test then reads texts, active flags and interactable flags from
 * the ShopGoodsInfo returned by Shop. Purchase outcomes are judged from log lines written after a
 * recorded log index.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shop (ShopGoodsInfo, ShopManager, AllGoodsLoader): owned or price, equip, extras, browsing.</summary>
    public class ShopTests
    {
        /// <summary>
        /// This is an expression-bodied property, so the shop is looked up again on every read and
        /// always reflects the current scene rather than a cached reference.
        /// </summary>
        static ShopGoodsInfo Shop => Harness.Find<ShopGoodsInfo>();

        static void OpenShop(params string[] owned)
        {
            Harness.Start();
            // Ownership is marked after Harness.Start, and the 0.2 s wait that follows gives the
            // shop time to reflect it before any assertion runs.
            foreach (string sku in owned)
            {
                AndroidInAppPurchaseManager.Instance.TestMarkOwned(sku);
            }
            Harness.Wait(0.2f);
        }

        static void Show(string title)
        {
            // The 10-tap bound stops the loop if the title never appears. The Assert below then
            // fails and reports the title that was reached instead.
            for (int i = 0; i < 10 && Shop.Title.text != title; i++)
            {
                Harness.Run("tap ShopGoodsInfo.Next");
            }
            Assert.Equal(title, Shop.Title.text);
        }

        /// <summary>Defaults are owned and armed; figures come from the weapon (accuracy from spread, clip/total or ∞); browsing wraps both ways.</summary>
        [Fact]
        public void DefaultWeaponsAreOwnedAndBrowsingWraps()
        {
            OpenShop();
            Assert.Equal("Shotgun", Shop.Title.text);
            Assert.True(Shop.AlreadyHave.activeSelf);
            Assert.False(Shop.BuyButton.activeSelf);
            Assert.True(Shop.EquipButton.activeSelf);
            Assert.False(Shop.EquipButtonComponent.interactable);
            Assert.Equal("Armed", Shop.EquipTextComponent.text);
            Assert.Equal("6/30", Shop.Ammunition.text);
            // Accuracy comes from spread through 90 / (spread + 1) + 10, truncated. With spread 6
            // * 0.2 = 1.2 this is 90 / 2.2 + 10 ≈ 50.9, which is shown as "50".
            Assert.Equal(((int)(90f / (6 * 0.2f + 1) + 10)).ToString(), Shop.Accuracy.text);
            // The parent row of each extra's toggle is checked, and only the laser row is visible
            // for the shotgun.
            Assert.Equal(new[] { false, true, false }, new[] { Shop.Silencer, Shop.Laser, Shop.Grenade }.Select(t => t.transform.parent.gameObject.activeSelf));
            // The wait lets the ammunition slider settle at 6 * 5 = 30. Precision 1 means both
            // values are compared after rounding to one decimal place.
            Harness.Wait(1.2f);
            Assert.Equal(6 * 5, Shop.AmmunitionSlider.value, 1);

            // Prev from the shotgun reaches the pistol, and a second Prev wraps backwards to
            // "Sniper scope". Next then wraps forward again to the pistol.
            Harness.Run("tap ShopGoodsInfo.Prev");
            Assert.Equal("Pistol", Shop.Title.text);
            Assert.Equal("12/∞", Shop.Ammunition.text);
            Harness.Run("tap ShopGoodsInfo.Prev");
            Assert.Equal("Sniper scope", Shop.Title.text);
            Assert.False(Shop.EquipButton.activeSelf);
            Harness.Run("tap ShopGoodsInfo.Next");
            Assert.Equal("Pistol", Shop.Title.text);
        }

        /// <summary>An unpaid weapon shows its price (whole, with thousands separators or no decimals) and buy buttons; unowned sights are left out of the list; buying fails and says so.</summary>
        [Fact]
        public void UnpaidGoodsShowPriceAndBuyingFails()
        {
            OpenShop();
            // The shown price drops the currency symbol and adds a code. "$1,299.99" with no
            // currency code becomes "1,299.99 USD", while "¥120" with code JPY becomes "120 JPY".
            AndroidInAppPurchaseManager.Instance.AddProduct(new GoogleProductTemplate { SKU = "weapon_rifle", price = "$1,299.99" });
            AndroidInAppPurchaseManager.Instance.AddProduct(new GoogleProductTemplate { SKU = "scope_collimator", price = "¥120", priceCurrencyCode = "JPY" });
            Show("Assault rifle");
            Assert.False(Shop.AlreadyHave.activeSelf);
            Assert.True(Shop.BuyButton.activeSelf);
            Assert.Equal("1,299.99 USD", Shop.PriceValue.text);
            Assert.False(Shop.EquipButton.activeSelf);
            Assert.All(new[] { Shop.Silencer, Shop.Laser, Shop.Grenade }, t => Assert.False(t.interactable));
            Assert.All(new[] { Shop.BuySilencer, Shop.BuyLaser, Shop.BuyGrenade }, b => Assert.True(b.activeSelf));
            // The unowned collimator is missing from the list, leaving iron and optical, while the
            // dropdown and its buy button stay usable.
            Assert.Equal(new[] { "iron", "optical" }, Shop.SightsDropdown.options.Select(o => o.text));
            Assert.True(Shop.SightsDropdown.interactable);
            Assert.True(Shop.BuySight.activeSelf);

            // from records the current log length, so Logged only looks at lines written after the
            // tap, and earlier purchases cannot satisfy the check.
            int from = Harness.Log.Count;
            Harness.Run("tap ShopGoodsInfo.PurchaseThis");
            Harness.Wait(0.2f);
            Assert.True(Harness.Logged("AndroidMessage: Purchase failed", from));
            Assert.False(Harness.Logged("ShopManager Purchased", from));

            // GoToSight jumps from the weapon to the sight item, which is also unpaid, so it shows
            // a price and no equip button.
            Harness.Run("tap ShopGoodsInfo.GoToSight");
            Assert.Equal("Collimator", Shop.Title.text);
            Assert.Equal("120 JPY", Shop.PriceValue.text);
            Assert.False(Shop.EquipButton.activeSelf);
        }

        /// <summary>An owned weapon equips into its slot; owned extras can be switched and are saved per weapon; buying an owned item goes through.</summary>
        [Fact]
        public void OwnedGoodsEquipAndSaveTheirExtras()
        {
            // The rifle, silencer and collimator are owned, but no laser, which is why the laser
            // toggle below stays disabled.
            OpenShop("weapon_rifle", "attachment_silencer", "scope_collimator");
            Show("Assault rifle");
            Assert.True(Shop.AlreadyHave.activeSelf);
            Assert.True(Shop.EquipButtonComponent.interactable);
            Assert.Equal("Equip", Shop.EquipTextComponent.text);
            Harness.Run("tap ShopGoodsInfo.EquipThis");
            // Equipping the rifle fills the heavy slot only, and the light slot keeps its default.
            Assert.Equal("weapon_rifle", PlayerDataManager.HeavyWeapon);
            Assert.Equal("defaultLightWeapon", PlayerDataManager.LightWeapon);
            Assert.Equal("Armed", Shop.EquipTextComponent.text);

            Assert.True(Shop.Silencer.interactable);
            Assert.False(Shop.Laser.interactable);
            // The loudness text is captured before the silencer is switched on, so the change can
            // be detected.
            string loud = Shop.Loudnes.text;
            Harness.Run("set Silencer on");
            Assert.True(PlayerDataManager.GetSilencer("weapon_rifle"));
            Assert.NotEqual(loud, Shop.Loudnes.text);
            Assert.Equal(new[] { "iron", "optical", "collimator" }, Shop.SightsDropdown.options.Select(o => o.text));
            Harness.Run("set Sight collimator");
            // The scope is saved per weapon: the rifle stores collimator, while the default heavy
            // weapon still reads -1.
            Assert.Equal((int)Weapon.SightType.collimator, PlayerDataManager.GetScope("weapon_rifle"));
            Assert.Equal("collimator", Shop.SightsDropdown.options[Shop.SightsDropdown.value].text);
            Assert.Equal(-1, PlayerDataManager.GetScope("defaultHeavyWeapon"));

            int from = Harness.Log.Count;
            Assert.False(Shop.BuyButton.activeSelf);
            // The buy button is hidden for owned goods, so Purchase is called directly to show
            // that buying an owned SKU succeeds and is reported to analytics.
            ShopManager.GetInstance().Purchase("weapon_rifle");
            Harness.Wait(0.2f);
            Assert.True(Harness.Logged("ShopManager Purchased weapon_rifle", from));
            Assert.True(Harness.Logged("Analytics: event Shop / Purchase / weapon_rifle", from));
        }
    }
}
