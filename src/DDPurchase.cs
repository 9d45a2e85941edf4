/*
 * Connects purchases and subscriptions in the native lanreto library to managed handlers.
 * initialize and setSubscriptionListener store the caller's delegate in a static field and
 * register a fixed static wrapper with native code. The wrapper logs its arguments and forwards
 * them to the stored delegate if one is set. pay and restore go straight to native code, and their
 * outcome comes back later through the purchase callback.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

namespace Lanreto
{
    public class DDPurchase
    {
        public delegate void CallbackDelegate(int actionId, int goodsId, int locationId, string tradeOrderNumber, int result);
        private static CallbackDelegate payDele = null;
        [DllImport("lanreto", EntryPoint = "DDPurchase_initialize")]
        private static extern void _initialize(string props, CallbackDelegate dele);
        [DllImport("lanreto", EntryPoint = "DDPurchase_setFree")]
        public static extern void setFree(bool v);
        [DllImport("lanreto", EntryPoint = "DDPurchase_getPayLevel")]
        public static extern int getPayLevel();
        [DllImport("lanreto", EntryPoint = "DDPurchase_pay")]
        public static extern void pay(long userId, int goodsId, string goodsName, int amount, int locationId, string parms);
        [DllImport("lanreto", EntryPoint = "DDPurchase_restore")]
        public static extern void restore(long userId, int goodsId, string goodsName, int amount, int locationId, string parms);
        [DllImport("lanreto", EntryPoint = "DDPurchase_setSubscriptionListener")]
        private static extern void _setSubscriptionListener(SubscriptionDelegate dele);
        [DllImport("lanreto", EntryPoint = "DDPurchase_addSubscriptionGoods")]
        public static extern void addSubscriptionGoods(int goodsId, string parms);
        [DllImport("lanreto", EntryPoint = "DDPurchase_checkSubscription")]
        public static extern void checkSubscription();

        private static CallbackDelegate _payDele = new CallbackDelegate(_CallbackDelegate);
        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void _CallbackDelegate(int actionId, int goodsId, int locationId, string tradeOrderNumber, int result)
        {
            DDLog.debug("DDPurchase._CallbackDelegate " + actionId + ", " + goodsId + ", " + locationId + ", " + tradeOrderNumber + ", " + result);
            if(payDele != null)
            {
                payDele(actionId, goodsId, locationId, tradeOrderNumber, result);
            }
        }
        public static void initialize(string props, CallbackDelegate dele)
        {
            DDLog.debug("DDPurchase.initialize >>>>>>>>>>>>>>>>>>>>>>>");
            // The handler is stored before registering, so a callback raised during _initialize is
            // forwarded; calling initialize again replaces the handler.
            payDele = dele;
            _initialize(props, _payDele);
        }

        public delegate void SubscriptionDelegate(int goodsId, long expiredtime);
        private static SubscriptionDelegate subsDele = null;
        private static SubscriptionDelegate _subsDele = new SubscriptionDelegate(_SubscriptionDelegate);
        [MonoPInvokeCallback(typeof(SubscriptionDelegate))]
        private static void _SubscriptionDelegate(int goodsId, long expiredtime)
        {
            // 系统时间基准
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime dt = dtStart.AddMilliseconds(expiredtime);
            DDLog.debug("DDPurchase._SubscriptionDelegate " + goodsId + ", " + expiredtime + "(" + dt.ToString("yyyy-MM-dd HH:mm:ss:ffff") + ")");
            if(subsDele != null)
            {
                subsDele(goodsId, expiredtime);
            }
        }
        public static void setSubscriptionListener(SubscriptionDelegate dele)
        {
            DDLog.debug("DDPurchase.setSubscriptionListener >>>>>>>>>>>>>>>>>>>>>>>");
            // Each call replaces the earlier listener, while native code always receives the same
            // static wrapper.
            subsDele = dele;
            _setSubscriptionListener(_subsDele);
        }
    }
}
