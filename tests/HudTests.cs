using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Messages (MessageBox: queue, localization, one-off tips) and the nearest interaction target (InteractionManager).</summary>
    public class HudTests
    {
        static List<string> Queued(MessageBox box) => Harness.Field<List<MessageBox.Message>>(box, "Messages").Select(m => m.MessageText).ToList();

        /// <summary>Each message waits for the ones queued before it (their time plus a second, from when they show), shows its icon, then hides.</summary>
        [Fact]
        public void MessagesShowOneAfterAnotherWithTheirIcon()
        {
            Harness.Level(0, () => PlayerDataManager.Tutorial = false);
            MessageBox box = MessageBox.GetInstance();
            Assert.Empty(Queued(box));
            box.ShowMessage("One", MessageBox.MessageType.Info, 2);
            box.ShowMessage("Two", MessageBox.MessageType.Warning, 2);
            box.ShowMessage("Three");
            Harness.Wait(0.1f);
            Assert.True(box.Handler.activeSelf);
            Assert.Equal(" One!", box.UI.text);
            Assert.Equal(new[] { true, false, false }, new[] { box.Info.activeSelf, box.Warning.activeSelf, box.Done.activeSelf });
            Harness.Wait(2);
            Assert.False(box.Handler.activeSelf);
            Harness.Wait(1);
            Assert.Equal(" Two!", box.UI.text);
            Assert.Equal(new[] { false, true, false }, new[] { box.Info.activeSelf, box.Warning.activeSelf, box.Done.activeSelf });
            Harness.Wait(3);
            Assert.Equal(" Three!", box.UI.text);
            Assert.Equal(new[] { false, false, false }, new[] { box.Info.activeSelf, box.Warning.activeSelf, box.Done.activeSelf });
            Harness.Wait(5);
            Assert.False(box.Handler.activeSelf);
            Assert.Empty(Queued(box));
            // Queued while the one before it still waits, a message shows after it, not over it.
            box.ShowMessage("Four");
            Harness.Wait(4);
            box.ShowMessage("Five");
            Harness.Wait(1.5f);
            box.ShowMessage("Six");
            Harness.Wait(1);
            Assert.True(box.Handler.activeSelf);
            Assert.Equal(" Five!", box.UI.text);
            Harness.Wait(6);
            Assert.Equal(" Six!", box.UI.text);
        }

        /// <summary>A whole-text term wins; otherwise each word is translated on its own and the rest kept.</summary>
        [Fact]
        public void MessagesAreLocalizedWholeOrWordByWord()
        {
            Harness.Level(0, () => PlayerDataManager.Tutorial = false);
            MessageBox box = MessageBox.GetInstance();
            LocalizationManager.Terms["Goal Complete"] = "Цель выполнена";
            LocalizationManager.Terms["Kill"] = "Убей";
            LocalizationManager.Terms["zombies"] = "зомби";
            Assert.Equal("Цель выполнена!", Harness.Call(box, "LocalizeMessage", "Goal Complete"));
            Assert.Equal(" Убей 10 зомби!", Harness.Call(box, "LocalizeMessage", "Kill 10 zombies"));
        }

        /// <summary>With the tutorial on, the start tips queue after a second in call order, each once unless forced; with it off, none.</summary>
        [Fact]
        public void TipsShowOnceUnlessForcedAndOnlyInTutorial()
        {
            Harness.Level(0, () => PlayerDataManager.AutoFire = true);
            MessageBox box = MessageBox.GetInstance();
            Harness.Wait(1.1f);
            Assert.Equal(new[] { "Aim to zombie - fire is automatic", "Use left side of screen to move", "Use right side of screen to look around",
                "Yellow arrow direct to you destination", "Press pause to see game settings" }, Queued(box));
            box.ShowMedkitTip();
            box.ShowMedkitTip();
            box.ShowMedkitTip(true);
            Assert.Equal(2, Queued(box).Count(m => m == "Medkit restore full health"));
            PlayerDataManager.Tutorial = false;
            box.ShowGrenadeTip(true);
            Assert.Equal(7, Queued(box).Count);
        }

        /// <summary>The nearest interactable registered target gets the button; a hold waits its time and ignores a second press.</summary>
        [Fact]
        public void NearestInteractableTargetGetsTheButton()
        {
            Harness.Level(3, () => PlayerDataManager.Tutorial = false);
            InteractionManager im = InteractionManager.GetInstance();
            var terminal = Harness.Obj("Terminal").GetComponent<InteractionTarget_SendMessage>();
            var door = Harness.Obj("Door_Office").GetComponent<InteractionTarget_Door_Rotate>();
            var lift = Harness.Obj("Elevator").GetComponent<InteractionTarget_Door_Slide>();
            im.SetTarget(terminal, 1f, "Use", true);
            Assert.True(im.button.gameObject.activeSelf);
            Assert.Equal("Use", im.Description.text);
            Assert.Equal(Color.green, im.Hand.color);
            im.SetTarget(door, 0f, "Open", false);
            im.SetTarget(lift, 0f, "Call", true);
            Assert.Same(door, im.CurrentTarget);
            Assert.Equal(Color.red, im.Hand.color);
            im.SetTarget(door, 5f, "Again", true);
            Assert.Equal(3, Harness.Field<System.Collections.IList>(im, "Targets").Count);
            door.Interactable = false;
            Assert.Same(terminal, im.CurrentTarget);
            Assert.Equal("Use", im.Description.text);

            im.Interact();
            Assert.False(im.button.interactable);
            Assert.True(im.Cog.gameObject.activeSelf);
            Harness.Wait(0.5f);
            im.Interact();
            Harness.Wait(0.7f);
            Assert.True(im.button.interactable);
            Assert.Single(Harness.Lines("ScriptEditor Open Door_Office"));
            Assert.Equal(4, Harness.Field<int>(ScriptEditor.GetInstance(), "index"));

            im.ClearTarget(terminal);
            Assert.Same(lift, im.CurrentTarget);
            GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(0, 1, -120);
            im.SetTarget(terminal, 0f, "Use", true);
            Assert.False(im.button.gameObject.activeSelf);
        }

        /// <summary>
        /// A hold is for the target it started on: when another target takes the button during the fill, the hold
        /// is dropped (the code means to, but compares after overwriting CurrentTarget) and the new one is not used.
        /// </summary>
        [Fact]
        public void HoldIsDroppedWhenAnotherTargetTakesTheButton()
        {
            Harness.Level(3, () => PlayerDataManager.Tutorial = false);
            InteractionManager im = InteractionManager.GetInstance();
            var terminal = Harness.Obj("Terminal").GetComponent<InteractionTarget_SendMessage>();
            var door = Harness.Obj("Door_Office").GetComponent<InteractionTarget_Door_Rotate>();
            im.SetTarget(terminal, 1f, "Use", true);
            im.Interact();
            Harness.Wait(0.3f);
            im.SetTarget(door, 0f, "Open", false);
            Harness.Wait(1);
            Assert.False(Harness.Field<bool>(door, "isOpen"));
            Assert.True(im.button.interactable);
        }
    }
}
