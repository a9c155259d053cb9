/*
 * Carries out the engine's phone tasks by building intents and starting them on Game.Activity.
 * Browser and store requests become view intents on a URI, and mail becomes a send intent shown
 * through a chooser. The tile icon members report no support and do nothing.
 */
using System;
using Android.Content;
using Microsoft.Xna.Framework;
using MiveNix.Core;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// Opens the browser, the Google Play store and the mail composer through intents started on
    /// the game's activity.  Android has no tile icons.
    /// </summary>
    public class AndroidTaskManager : ITaskManager
    {
        /// <summary>
        /// Both store URIs end in their query parameter's equals sign, so the caller's value is
        /// appended directly.
        /// </summary>
        private const string MarketDetailsUri = "market://details?id=";
        private const string MarketSearchUri = "market://search?q=";

        public bool SupportsTileIcons
        {
            get { return false; }
        }

        public bool TileIconExists(Uri destination)
        {
            return false;
        }

        public void CreateTileIcon(Uri destination, TileData data)
        {
        }

        public void UpdateTileIcon(Uri destination, TileData data)
        {
        }

        public void ShowWebBrowserTask(string url)
        {
            StartView(url);
        }

        public void ShowMarketplaceReviewTask()
        {
            StartView(MarketDetailsUri + Game.Activity.PackageName);
        }

        public void ShowMarketplaceDetailTask(string identifier)
        {
            // A null identifier falls back to this app's own package, the same details page the
            // review task opens.
            StartView(MarketDetailsUri + (identifier ?? Game.Activity.PackageName));
        }

        public void ShowMarketplaceSearchTask(string searchTerms)
        {
            // Escaping keeps spaces and symbols inside the q value; for example, "hurdle hero"
            // becomes "hurdle%20hero".
            StartView(MarketSearchUri + Uri.EscapeDataString(searchTerms));
        }

        public void ShowEmailComposeTask(string to, string cc, string subject, string body)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("message/rfc822");
            // The address extras take arrays, so the single recipient is wrapped in a one-element
            // array. A null or empty cc is left out entirely.
            intent.PutExtra(Intent.ExtraEmail, new[] { to });
            if (!string.IsNullOrEmpty(cc))
                intent.PutExtra(Intent.ExtraCc, new[] { cc });
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, body);

            Game.Activity.StartActivity(Intent.CreateChooser(intent, subject));
        }

        /// <summary>
        /// Android's Uri parser is used here rather than System.Uri, which is why the Android.Net
        /// name is spelled out.
        /// </summary>
        private static void StartView(string uri)
        {
            Game.Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
        }
    }
}
