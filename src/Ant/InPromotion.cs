/*
 * Wraps the native "lanreto" in-app promotion calls. synchronize gives native code a callback, and
 * that callback replaces the shared static list with entries parsed from a string of the form
 * "icon,banner;icon,banner". getInPromotions returns that same list, and click on an entry passes
 * its icon back to native code. setStyle forwards the chosen style as its integer value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Lanreto.Ant
{
    public class InPromotion
    {
        public enum Style
        {
            Common = 0,
            FullPortrait = 1,
            FullLandscape = 2,
        };

        [DllImport("lanreto", EntryPoint = "DDAntInPromotion_setStyle")]
        private static extern void _setStyle(int style);

		public static void setStyle(Style style)
		{
            _setStyle((int)style);
		}

		private delegate void SyncDelegate(string inprs);

        /// <summary>
        /// Held in a static field so the delegate object stays reachable for as long as native code
        /// may call it.
        /// </summary>
        private static SyncDelegate _dele = new SyncDelegate(_SyncDelegate);

        [DllImport("lanreto", EntryPoint = "DDAntInPromotion_synchronize")]
        private static extern void _synchronize(SyncDelegate dele);

        private string icon;
		private string banner;

        private static List<InPromotion> inPromotions = new List<InPromotion>(10);

        /// <summary>
        /// The list is cleared before parsing, so each callback replaces the old entries rather
        /// than adding to them. Pieces that do not split into exactly two fields are skipped; for
        /// example, "a.png,b.png;bad" yields one entry.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(SyncDelegate))]
		private static void _SyncDelegate(string inprs)
        {
            inPromotions.Clear();

            string[] inps = inprs.Split(";"[0]);
            foreach (string inp in inps)
            {
                string[] ps = inp.Split(","[0]);
                if(ps.Length == 2)
                {
                    inPromotions.Add(new InPromotion(ps[0], ps[1]));
				}
            }
        }

		public static void synchronize()
		{
			_synchronize(_dele);
		}

        [DllImport("lanreto", EntryPoint = "DDAntInPromotion_click")]
        private static extern void _click(string icon);

        /// <summary>
        /// Returns the shared list itself, so a later sync callback clears and refills what the
        /// caller holds.
        /// </summary>
        public static List<InPromotion> getInPromotions()
        {
            return inPromotions;
        }

        private InPromotion(string icon, string banner)
        {
            this.icon = icon;
			this.banner = banner;
        }

		public string Icon
		{
			get { return icon; }
		}

		public string Banner
		{
			get { return banner; }
		}

        public void click()
        {
            _click(icon);
        }
    }
}
