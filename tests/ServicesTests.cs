/*
 * Tests that each service wrapper passes its calls through to native code and sends answers back
 * to the game. The constructor starts the engine, and `Engine.Capture` collects the text printed
 * while a block runs. The tests check that text for `lanreto:` lines naming the native call and
 * its arguments. Listener callbacks record answers into lists, so the tests can check both their
 * contents and their order.
 */
using System.Collections.Generic;
using Xunit;

namespace Lanreto.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so `Engine.Start` runs again before every
        /// test.
        /// </summary>
        public ServicesTests()
        {
            Engine.Start();
        }

        [Fact]
        public void AdsRequestsReachNativeAndEventsReachTheGame()
        {
            List<string> events = new List<string>();
            // The callback records every event as "type event". The expected list below begins
            // with five "initialized" entries, which come from this call and not from `showAd`.
            DDAds.initialize((type, eve) => events.Add(type + " " + eve));
            Assert.True(DDAds.isReady(DDAds.Type.video));

            // `showAd` runs inside `Engine.OnMain` within the capture, so any native line it
            // prints lands in `output`.
            string output = Engine.Capture(() => Engine.OnMain(() => DDAds.showAd(DDAds.Type.video)));

            // The trailing space shows that the last argument, the slot, was passed as empty.
            Assert.Contains("lanreto: DDAds_showAd 3 0 ", output);
            // The order matters: the five initialization events come first, then the video
            // sequence from display through `returnedWithViewCompleted`.
            Assert.Equal(new[] { "banner initialized", "interstitial initialized", "video initialized", "splash initialized", "native initialized",
                "video display", "video displayed", "video closed", "video returnedWithViewCompleted" }, events);
        }

        [Fact]
        public void AdsShowByStyleOrPositionAndHideBanner()
        {
            List<string> events = new List<string>();
            DDAds.initialize((type, eve) => events.Add(type + " " + eve));

            string output = Engine.Capture(() =>
            {
                DDAds.showAd(DDAds.Type.native, DDAds.Style.imageText1, "slot");
                DDAds.showAd(DDAds.Type.banner, DDAds.Position.bottom, "");
                DDAds.hideAd(DDAds.Type.banner);
            });

            Assert.Contains("lanreto: DDAds_showAd 5 4 slot", output);
            Assert.Contains("lanreto: DDAds_showAd 1 2 ", output);
            // `GetRange(5, 5)` takes entries 5 to 9 and skips the five initialization events that
            // the first test shows `initialize` records.
            Assert.Equal(new[] { "native display", "native displayed", "banner display", "banner displayed", "banner closed" }, events.GetRange(5, 5));
        }

        [Fact]
        public void PurchasesAnswerUnpaid()
        {
            List<string> results = new List<string>();
            DDPurchase.initialize("store=test", (action, goods, location, order, result) => results.Add(action + " " + goods + " " + location + " [" + order + "] " + result));

            string output = Engine.Capture(() =>
            {
                DDPurchase.pay(42, 7, "gems", 99, 3, "");
                DDPurchase.restore(42, 8, "no ads", 199, 4, "");
                DDPurchase.setFree(true);
            });

            // Each result reads as action, goods, location, [order], result. `pay` answers with
            // action 1, goods 7 and location 3, and `restore` with action 2, goods 8 and location
            // 4. Both carry an empty order and result 0.
            Assert.Equal(new[] { "1 7 3 [] 0", "2 8 4 [] 0" }, results);
            Assert.Contains("lanreto: DDPurchase_pay 42 7 gems 99 3 ", output);
            Assert.Contains("lanreto: DDPurchase_setFree 1", output);
            // After these calls, `getPayLevel` still gives 0.
            Assert.Equal(0, DDPurchase.getPayLevel());
        }

        [Fact]
        public void SubscriptionsAnswerTheListener()
        {
            List<string> answers = new List<string>();
            DDPurchase.setSubscriptionListener((goods, expiredTime) => answers.Add(goods + " " + expiredTime));
            DDPurchase.addSubscriptionGoods(31, "monthly");

            // The assertion follows at once, so the listener must be answered before
            // `checkSubscription` returns.
            DDPurchase.checkSubscription();

            // Goods 31 comes back with an expired time of 0.
            Assert.Equal(new[] { "31 0" }, answers);
        }

        [Fact]
        public void FacebookShareAnswersTheGame()
        {
            List<string> answers = new List<string>();
            DDSns.fbInitialize((type, result, msg) => answers.Add(type + " " + result + " " + msg));
            Assert.False(DDSns.fbIsEnabled());

            string output = Engine.Capture(() => DDSns.fbShare("Title", "Desc"));

            Assert.Contains("lanreto: DDSns_fbShare Title Desc", output);
            // The share is answered through the callback with type 2, result 0 and a message,
            // while `fbIsEnabled` stayed false.
            Assert.Equal(new[] { "2 0 Facebook is not available on this platform" }, answers);
        }

        [Fact]
        public void StatisticsReachNativeAndShortFormsFillDefaults()
        {
            string output = Engine.Capture(() =>
            {
                DDStatistics.logRegistration();
                DDStatistics.logUserLevel(12);
                DDStatistics.logLevel(3, 1);
                DDStatistics.logProperty(1, 2, "sword", 300, 1, "shop");
                DDStatistics.logEvent("tutorial_done");
            });

            Assert.Contains("lanreto: DDStatistics_logRegistration guest", output);
            Assert.Contains("lanreto: DDStatistics_logUserLevel 12", output);
            // The line ends with a space and then a newline, so the two-argument form sends an
            // empty third argument.
            Assert.Contains("lanreto: DDStatistics_logLevel 3 1 \n", output);
            Assert.Contains("lanreto: DDStatistics_logProperty 1 2 sword 300 1 shop", output);
            // The short `logEvent` form likewise ends with an empty trailing argument.
            Assert.Contains("lanreto: DDStatistics_logEvent tutorial_done \n", output);
        }

        [Fact]
        public void ServerAccountRequestsReachNative()
        {
            string output = Engine.Capture(() =>
            {
                Ant.DDAnt.openCustomerSeviceWindow();
                Ant.DDAnt.sendPushNotifications();
                Ant.DDAnt.clearPushNotifications();
            });

            // `getUserId` gives 42 here, while the three calls above only print native lines.
            Assert.Equal(42, Ant.DDAnt.getUserId());
            Assert.Contains("lanreto: DDAnt_openCustomerSeviceWindow", output);
            Assert.Contains("lanreto: DDAnt_PushNotification_sendAll", output);
            Assert.Contains("lanreto: DDAnt_PushNotification_clearAll", output);
        }

        [Fact]
        public void InPromotionsAreParsedAndClickReachesNative()
        {
            List<Ant.InPromotion> promotions = Ant.InPromotion.getInPromotions();

            string output = Engine.Capture(() =>
            {
                Ant.InPromotion.setStyle(Ant.InPromotion.Style.FullLandscape);
                // Index 1 is the second promotion, whose icon is "b.png", and the click line names
                // that icon.
                promotions[1].click();
            });

            Assert.Equal(new[] { "a.png", "b.png" }, promotions.ConvertAll(p => p.Icon));
            Assert.Equal("b_banner.png", promotions[1].Banner);
            Assert.Contains("lanreto: DDAntInPromotion_setStyle 2", output);
            Assert.Contains("lanreto: DDAntInPromotion_click b.png", output);
        }

        [Fact]
        public void ServerSettingsGiveTheValueOrTheDefault()
        {
            Assert.Equal("Hello", Ant.ServiceSetting.getSetting("hello", "x"));
            Assert.Equal("x", Ant.ServiceSetting.getSetting("missing", "x"));
            Assert.Equal(7, Ant.ServiceSetting.getSetting("lives", 1));
            // "lives" gives its stored 7, but "broken" gives back the default of 1, just as
            // "missing" gives "x" for strings.
            Assert.Equal(1, Ant.ServiceSetting.getSetting("broken", 1));
        }
    }
}
